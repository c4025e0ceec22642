/*
 * Builds the modal dialog for creating a MetaTrader terminal. The constructor sets an
 * MtBuilderViewModel as the data context. It then adds a main page for the terminal's platform
 * with account name, paths box and radio button template, and a connections page. Only after the
 * pages exist does it initialise the context with the terminal view model. Preset later titles the
 * modal window from the terminal's role.
 */
using Common.Localization;
using Common.Primitives.Enums;
using MetaTrader.Lib.UI.Controls.Builder.Pages.Main;
using MetaTrader.Lib.UI.Controls.PathsBox;
using MetaTrader.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Builder;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;

namespace MetaTrader.Lib.UI.Controls.Builder
{
    public class MtBuilder : WelroTor.Lib.UI.Controls.Builder.Builder, IModalControl
    {
        public class MtHeader : Header
        {
            public static LocalizationItem Source = new LocalizationItem("New MetaTrader Source", nameof(Source));
            public static LocalizationItem Receiver = new LocalizationItem("New MetaTrader Receiver", nameof(Receiver));
        }

        public MtBuilderViewModel Context => DataContext as MtBuilderViewModel;

        public MtBuilder(MtTerminalViewModel terminalViewModel)
        {
            DataContext = new MtBuilderViewModel();
            AddMainPage(terminalViewModel.Platform)
                .WithAccountName()
                .WithPathsBox()
                .WithRadioButtonTemplate();
            AddConnectionsPage();
            Context.Init(terminalViewModel);
        }

        public void Preset(ModalWindow modal, System.Windows.Controls.UserControl control)
        {
            // Works on the control passed in, not on this instance; a control that is not an
            // MtBuilder makes the cast throw InvalidCastException.
            var builder = (MtBuilder)control;
            // Source and Receiver get their localized titles; any other role throws
            // NotSupportedException, so the window is never shown untitled.
            modal.Title = builder.Context.Terminal.Type == RoleType.Source
                ? (string)MtHeader.Source
                : builder.Context.Terminal.Type == RoleType.Receiver
                    ? (string)MtHeader.Receiver
                    : throw new System.NotSupportedException($"{nameof(MtBuilder)} : {builder.Context.Terminal.Type}");
        }
    }
}
