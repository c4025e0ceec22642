using System.Windows;
using WelroTor.Lib.UI.Commands.Base;


namespace WelroTor.Lib.UI.Commands
{
    /// <summary>
    /// The command closes window.
    /// </summary>
    public class WindowCloseCommand
        : RelayCommand<Window>
    {
        /// <summary>
        /// A null window, including a parameter RelayCommand could not resolve, does nothing.
        /// </summary>
        public WindowCloseCommand() : base(window => window?.Close()) { }
    }
}
