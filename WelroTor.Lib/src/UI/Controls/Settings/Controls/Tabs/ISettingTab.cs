/*
 * A settings tab exposes a BaseTabViewModel through its BaseContext property.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs
{
    public interface ISettingTab
    {
        BaseTabViewModel BaseContext { get; }
    }
}
