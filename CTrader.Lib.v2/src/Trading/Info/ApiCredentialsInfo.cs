/*
 * Exposes a client id and secret as fixed read-only string properties.
 */
namespace CTrader.Lib.v2.Trading.Info
{
    public class ApiCredentialsInfo
    {
        public string ClientId => "YOUR_CLIENT_ID";
        public string Secret => "YOUR_CLIENT_SECRET";
    }
}
