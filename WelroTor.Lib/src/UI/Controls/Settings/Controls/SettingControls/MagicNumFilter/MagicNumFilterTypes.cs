/*
 * Magic-number filter modes; None is the zero default, then CopyOn, CopyOff.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MagicNumFilter
{
    public enum MagicNumFilterTypes
    {
        None,
        CopyOn,
        CopyOff
    }
}
