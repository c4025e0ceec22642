/*
 * Four options whose underlying values run 0 to 3, one less than their names.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.OpenBetterPrice
{
    public enum OpenBetterPriceTypes
    {
        One,
        Two,
        Three,
        Four
    }
}
