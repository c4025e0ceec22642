/*
 * Account id, login, live flag, expiry and the two tokens shared by the cTrader source and
 * receiver data classes.
 */
namespace WelroTor.Lib.Data.Expert.CTrader
{
    public interface ICtBaseExpertData
    {
        long CtAccountId { get; set; }
        long CtLogin { get; set; }
        bool CtIsLive { get; set; }
        long CtExpiry { get; set; }
        string CtAccessToken { get; set; }
        string CtRefreshToken { get; set; }
    }
}
