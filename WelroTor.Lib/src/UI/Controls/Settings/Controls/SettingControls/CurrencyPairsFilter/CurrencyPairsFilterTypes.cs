/*
 * Currency-pair filter modes; None is the zero-valued default, then CopyOn, CopyOff.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CurrencyPairsFilter
{
    public enum CurrencyPairsFilterTypes
    {
        None,
        CopyOn,
        CopyOff
    }
}
