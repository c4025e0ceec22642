/*
 * Holds one instance of each shared command; each getter builds its command on first access and
 * returns that same object afterwards.
 */
namespace WelroTor.Lib.UI.Commands
{
    public static class SharedCommands
    {
        private static WindowDragMoveCommand _windowDragMoveCommand;
        private static WindowCloseCommand _windowCloseCommand;
        private static OpenLinkCommand _openLinkCommand;
        

        public static WindowDragMoveCommand WindowDragMoveCommand =>
            _windowDragMoveCommand ?? (_windowDragMoveCommand = new WindowDragMoveCommand());

        public static WindowCloseCommand WindowCloseCommand =>
            _windowCloseCommand ?? (_windowCloseCommand = new WindowCloseCommand());

        /// <summary>
        /// OpenLinkCommand takes a ConstLink parameter and starts a process for the matching link.
        /// </summary>
        public static OpenLinkCommand OpenLinkCommand =>
            _openLinkCommand ?? (_openLinkCommand = new OpenLinkCommand());
        
    }
}
