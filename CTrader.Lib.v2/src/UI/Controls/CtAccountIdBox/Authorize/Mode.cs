namespace CTrader.Lib.v2.UI.Controls.CtAccountIdBox.Authorize
{
    /// <summary>
    /// The kind of cTrader account signed in to (CtAuthorizeService.TradingMode).
    /// </summary>
    public enum Mode
    {
        Demo,
        Live
    }
}
