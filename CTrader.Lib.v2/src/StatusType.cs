namespace CTrader.Lib.v2
{
    /// <summary>
    /// Connection state of a cTrader terminal's session; Disconnected is the default.
    /// </summary>
    public enum StatusType
    {
        Disconnected,
        Wait,
        Connected
    }
}
