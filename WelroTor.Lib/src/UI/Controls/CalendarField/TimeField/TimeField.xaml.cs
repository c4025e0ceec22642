using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.CalendarField.TimeField
{
    /// <summary>
    /// Hours and minutes changed by the mouse wheel or clicks (left up, right down); DataContext
    /// is a TimeFieldViewModel.
    /// </summary>
    public partial class TimeField : UserControl
    {
        public TimeField() => InitializeComponent();
    }
}
