using System.Windows;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.Terminal
{
    /// <summary>
    /// One terminal on the schema. Subclasses set the view model as DataContext and put their
    /// button into the notification panel.
    /// </summary>
    public partial class Terminal : UserControl, ITerminal, ILocalizationNode
    {
        public static LocalizationItem DeleteText = new("Delete", nameof(DeleteText));
        public static LocalizationItem DeleteQuestion = new("Delete this terminal from the scheme?", nameof(DeleteQuestion));

        public ITerminalViewModel Context => DataContext as ITerminalViewModel;

        public Terminal()
        {
            this.InitComponent();
            MouseLeftButtonDown += (s, e) => Context?.OnSelectedTerminal();
            MouseDoubleClick += (s, e) => Context?.ShowSettingsAndFillData();
            MouseEnter += (s, e) => { if (Context != null) Context.IsMouseEntered = true; };
            MouseLeave += (s, e) => { if (Context != null) Context.IsMouseEntered = false; };

            // Made here rather than in the XAML, whose handlers do not reach subclasses in other
            // assemblies.
            var delete = new MenuItem { Header = (string)DeleteText };
            delete.Click += (s, e) =>
            {
                if (ModalWindow.ShowDialog(new ConfirmationBox.ConfirmationBox(DeleteQuestion)))
                    Context?.DeleteTerminal();
            };
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(delete);
        }

        public void InitNotificationButton(UIElement button) => NotificationButtonPanel.Children.Add(button);
    }
}
