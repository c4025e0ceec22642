/*
 * Holds the symbol-to-lot-multiplier pairs for the lot size control and edits them in a modal list
 * editor. The list is built from the stored string. ChangeClickCommand opens the editor, and a
 * confirmed dialog replaces the list contents with the edited rows.
 */
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton.Two;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CurrencyLotSize
{
    using Common.Localization;
    using System;
    using System.Windows;

    public class CurrencyLotSizeViewModel : BaseViewModel
    {
        public static LocalizationItem ModalTitle = new LocalizationItem("Lot Multipliers", nameof(ModalTitle));

        public static LocalizationItem ButtonAdd = new LocalizationItem("Add", nameof(ButtonAdd));

        public static LocalizationItem PlaceholderOne = new LocalizationItem("Symbol", nameof(PlaceholderOne));

        public static LocalizationItem PlaceholderTwo = new LocalizationItem("Lot multiply", nameof(PlaceholderTwo));

        public static LocalizationItem HeaderOne = new LocalizationItem("Currency", nameof(HeaderOne));

        public static LocalizationItem HeaderTwo = new LocalizationItem("Lot multiplier", nameof(HeaderTwo));

        private RelayCommand _changeClickCommand;

        /// <summary>
        /// The command is created on first access and the same instance is reused after that.
        /// </summary>
        public RelayCommand ChangeClickCommand => _changeClickCommand ?? 
                                          (_changeClickCommand = new RelayCommand(_ => { OpenModal(); }));

        public ListViewerTwoItemList CurrencyMultiplierList { get; set; }

        public CurrencyLotSizeViewModel(string value)
        {
            CurrencyMultiplierList = new ListViewerTwoItemList(value);
        }

        private ListViewerTwoItem CreateHandler(string[] values)
        {
            // values[1] is the multiplier column. Commas become dots, so a typed "1,5" is stored
            // as "1.5".
            values[1] = values[1].Replace(",", ".");
            return new ListViewerTwoItem(values);
        }

        private void OpenModal()
        {
            // The editor has two columns. The symbol column has no validator (null), and the
            // multiplier must parse as a double.
            var listViewValues = new ListViewerViewModel(CreateHandler, CurrencyMultiplierList, 2, "Two")
            {
                ButtonText = ButtonAdd,
                Placeholders = new string[] { PlaceholderOne, PlaceholderTwo },
                HeaderContexts = new HeaderViewModel[]
                {
                    new HeaderViewModel(HeaderOne),
                    new HeaderViewModel(HeaderTwo)
                },
                IsValidsPredicates = new Func<string,bool>[]
                {
                    null,
                    s => double.TryParse(s, out _)
                }
            };
            // If the dialog is cancelled, the list is not changed.
            if (ModalWindow.ShowDialog(new ListViewer.ListViewer(listViewValues, new TextBoxTwoWithButton
            {
                Margin = new Thickness(0, 10, 0, 10)
            }), ModalTitle))
            {
                // The existing list object is cleared and refilled instead of replaced, so the
                // instance bound to the control and read by Save stays the same.
                CurrencyMultiplierList.Clear();

                foreach (var item in listViewValues.Collection)
                {
                    CurrencyMultiplierList.Add(item as ListViewerTwoItem);
                }
            }
        }
    }
}
