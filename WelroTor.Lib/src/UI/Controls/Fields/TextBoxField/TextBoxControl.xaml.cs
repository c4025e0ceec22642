namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField
{
    /// <summary>
    /// Interaction logic for TextBoxControl.xaml
    /// </summary>
    public partial class TextBoxControl
    {
        /// <summary>
        /// Default inner control that TextBoxField creates when none is given.
        /// </summary>
        public TextBoxControl()
        {
            InitializeComponent();
        }
    }
}
