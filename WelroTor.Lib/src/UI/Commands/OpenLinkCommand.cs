using System.Diagnostics;
using WelroTor.Lib.UI.Commands.Base;
using Common.Constants;


namespace WelroTor.Lib.UI.Commands
{
    /// <summary>
    /// Command for opening link in web browser.
    /// </summary>
    public class OpenLinkCommand
        : RelayCommand<ConstLink>
    {
        /// <summary>
        /// The parameter is a ConstLink key; its link from Const.GetLink is passed to
        /// Process.Start.
        /// </summary>
        public OpenLinkCommand() : base(link => Process.Start(Const.GetLink[link])) { }
    }
}
