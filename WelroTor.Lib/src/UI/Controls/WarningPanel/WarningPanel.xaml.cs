using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.WarningPanel
{
    /// <summary>
    /// Shows the InfoItem list given as DataContext.
    /// </summary>
    public partial class WarningPanel : UserControl
    {
        public WarningPanel() => InitializeComponent();
    }
}
