/*
 * Current-value filter modes; None is the zero default, then Profit, Loss.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilteringCurValue
{
    public enum FilteringCurValueTypes
    {
        None,
        Profit,
        Loss
    }
}
