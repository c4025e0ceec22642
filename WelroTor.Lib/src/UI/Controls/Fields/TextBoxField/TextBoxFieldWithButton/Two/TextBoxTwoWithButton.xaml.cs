using System.Windows.Controls;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;

namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton.Two
{
    /// <summary>
    /// Two text boxes with one button (a TextBoxTwoWithButtonViewModel); in a list viewer it adds
    /// the two typed values as a new item.
    /// </summary>
    public partial class TextBoxTwoWithButton : UserControl, IListViewerInput
    {
        public TextBoxTwoWithButton() => InitializeComponent();

        public void Connect(ListViewerViewModel listViewerContext) =>
            DataContext = TextBoxWithButton.Bind(listViewerContext, new TextBoxTwoWithButtonViewModel());
    }
}
