namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtCustomLotSize
{
    /// <summary>
    /// The custom lot mode; Multiply and Always index the view model's two NumericValues slots,
    /// None (switch off) has no slot.
    /// </summary>
    public enum CtCustomLotSizeTypes
    {
        Multiply = 0,
        Always = 1,
        None
    }
}
