// Stand-in for the cTrader Open API sign-in: the access an application asks for.
namespace CTrader.Api.v2.Auth
{
    public enum Scope
    {
        Accounts
    }
}
