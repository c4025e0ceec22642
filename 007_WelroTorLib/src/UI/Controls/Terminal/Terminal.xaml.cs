using System.Windows;
using System.Windows.Controls;
using Common.Dependency.Terminal;

namespace WelroTor.Lib.UI.Controls.Terminal
{
    /// <summary>
    /// One terminal on the schema. Subclasses set the view model as DataContext and put their
    /// button into the notification panel.
    /// </summary>
    public partial class Terminal : UserControl, ITerminal
    {
        public ITerminalViewModel Context => DataContext as ITerminalViewModel;

        public Terminal()
        {
            this.InitComponent();
            MouseLeftButtonDown += (s, e) => Context?.OnSelectedTerminal();
            MouseDoubleClick += (s, e) => Context?.ShowSettingsAndFillData();
            MouseEnter += (s, e) => { if (Context != null) Context.IsMouseEntered = true; };
            MouseLeave += (s, e) => { if (Context != null) Context.IsMouseEntered = false; };
        }

        public void InitNotificationButton(UIElement button) => NotificationButtonPanel.Children.Add(button);
    }
}
