using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Fields.ComboBoxField.ComboBoxWithButton
{
    /// <summary>
    /// The ComboBox and button of a ComboBoxFieldWithButton; DataContext is the field.
    /// </summary>
    public partial class ComboBoxWithButton : UserControl
    {
        public ComboBoxWithButton() => InitializeComponent();
    }
}
