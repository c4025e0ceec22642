/*
 * AdjustSltp options; None is value zero and so the default.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AdjustSltp
{
    public enum AdjustSltpTypes
    {
        None,
        Ignore,
        Place,
        Set
    }
}
