/*
 * A settings control writes itself into a terminal view model through Save, which returns a bool.
 */
using Common.Dependency.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls
{
    public interface ISettingControl
    {
        bool Save(ITerminalViewModel terminal);
    }
}
