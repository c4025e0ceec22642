using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Fields.ComboBoxField
{
    /// <summary>
    /// The ComboBox of a ComboBoxField; DataContext is the field.
    /// </summary>
    public partial class ComboBoxControl : UserControl
    {
        public ComboBoxControl() => InitializeComponent();
    }
}
