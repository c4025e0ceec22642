/*
 * Inactive is zero, so a tab button state defaults to inactive.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.TabButton
{
    public enum TabButtonState
    {
        Inactive,
        Active
    }
}
