/*
 * Command that starts a mouse drag of the Window passed as its parameter.
 */
using System.Windows;
using WelroTor.Lib.UI.Commands.Base;


namespace WelroTor.Lib.UI.Commands
{
    /// <summary>
    /// Command moves window.
    /// </summary>
    public class WindowDragMoveCommand
        : RelayCommand<Window>
    {
        public WindowDragMoveCommand() : base(window => window.DragMove()) { }
    }
}
