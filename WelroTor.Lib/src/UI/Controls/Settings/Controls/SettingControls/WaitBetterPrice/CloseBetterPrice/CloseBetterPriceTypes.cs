/*
 * Three options whose underlying values run 0 to 2, one less than their names.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.CloseBetterPrice
{
    public enum CloseBetterPriceTypes
    {
        One,
        Two,
        Three
    }
}
