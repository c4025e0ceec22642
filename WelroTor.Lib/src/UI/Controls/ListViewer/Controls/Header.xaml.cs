/*
 * Hosts one column header control whose XAML bindings read the HeaderViewModel passed to its
 * constructor.
 */
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.ListViewer.Controls
{
    public partial class Header : UserControl
    {
        public HeaderViewModel Context => DataContext as HeaderViewModel;

        public Header(HeaderViewModel context)
        {
            InitializeComponent();
            DataContext = context;
        }
    }
}
