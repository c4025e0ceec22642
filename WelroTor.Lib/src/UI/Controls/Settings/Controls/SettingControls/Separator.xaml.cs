using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls
{
    /// <summary>
    /// A line between groups of settings on a tab.
    /// </summary>
    public partial class Separator : UserControl
    {
        public Separator() => InitializeComponent();
    }
}
