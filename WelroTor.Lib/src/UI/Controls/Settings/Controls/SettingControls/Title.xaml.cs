using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls
{
    /// <summary>
    /// The heading of a settings tab: its view model's TitleProperty.
    /// </summary>
    public partial class Title : UserControl
    {
        public Title() => InitializeComponent();
    }
}
