using System.Windows.Controls;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton.Two;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;

namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton
{
    /// <summary>
    /// A text box with a button. DataContext offers Text, Placeholder, IsReadOnly, IsValid,
    /// ButtonText and ButtonCommand (a TextBoxWithButtonViewModel or a TextBoxFieldWithButton);
    /// in a list viewer it adds the typed value as a new item.
    /// </summary>
    public partial class TextBoxWithButton : UserControl, IListViewerInput
    {
        public TextBoxWithButton() => InitializeComponent();

        public void Connect(ListViewerViewModel listViewerContext) =>
            DataContext = Bind(listViewerContext, new TextBoxWithButtonViewModel());

        /// <summary>
        /// Fills the input from the list viewer; its button hands the typed values to the list's
        /// AddItem and shows what the list keeps (cleared texts after an add) and its validity.
        /// </summary>
        internal static TextBoxWithButtonViewModel Bind(ListViewerViewModel list, TextBoxWithButtonViewModel input)
        {
            var two = input as TextBoxTwoWithButtonViewModel;
            input.Placeholder = list.Placeholders[0];
            input.ButtonText = list.ButtonText;
            input.IsValid = true;
            if (two != null)
            {
                two.PlaceholderTwo = list.Placeholders[1];
                two.IsValidTwo = true;
            }

            input.ButtonCommand = new RelayCommand(_ =>
            {
                list.Texts[0] = input.Text ?? string.Empty;
                if (two != null)
                    list.Texts[1] = two.TextTwo ?? string.Empty;
                list.AddItem();
                input.Text = list.Texts[0];
                input.IsValid = list.IsValids[0];
                if (two == null)
                    return;
                two.TextTwo = list.Texts[1];
                two.IsValidTwo = list.IsValids[1];
            });
            return input;
        }
    }
}
