using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Checkbox
{
    /// <summary>
    /// A check box with its text; DataContext offers IsCheckedProperty and CheckboxTextProperty
    /// (a CheckboxViewModel also IsEnabledProperty).
    /// </summary>
    public partial class Checkbox : UserControl
    {
        public Checkbox() => InitializeComponent();
    }
}
