/*
 * A settings window set up with the terminal view model whose settings it shows.
 */
using Common.Dependency.Terminal;

namespace Common.Dependency.Settings
{
    public interface ISettingsWindow
    {
        void Init(ITerminalViewModel terminal);
    }
}
