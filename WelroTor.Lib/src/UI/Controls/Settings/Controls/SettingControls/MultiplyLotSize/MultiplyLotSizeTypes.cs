/*
 * Lot-size multiply modes; None is the zero default, then Every, Each.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MultiplyLotSize
{
    public enum MultiplyLotSizeTypes
    {
        None,
        Every,
        Each
    }
}
