/*
 * Code-behind for a XAML user control whose DataContext is either a default switch view model or
 * one the caller passes in.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Dependency.ConnectionSwitch;

namespace WelroTor.Lib.UI.Controls.ConnectionSwitch
{
    /// <summary>
    /// Логика взаимодействия для ConnectionSwitch.xaml
    /// </summary>
    public partial class ConnectionSwitch : UserControl, IConnectionSwitch
    {
        /// <summary>
        /// Yields null, not an exception, when DataContext holds anything else.
        /// </summary>
        public IConnectionSwitchViewModel Context => DataContext as IConnectionSwitchViewModel;

        public ConnectionSwitch()
        {
            InitializeComponent();
            DataContext = new ConnectionSwitchViewModel(null, null, false);
        }

        public ConnectionSwitch(IConnectionSwitchViewModel context)
        {
            InitializeComponent();
            DataContext = context;
        }
    }
}
