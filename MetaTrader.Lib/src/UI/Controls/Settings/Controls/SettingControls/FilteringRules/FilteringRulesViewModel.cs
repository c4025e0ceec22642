/*
 * Backs the order filtering settings: a price-difference limit in pips and an order-age limit in
 * minutes, each with a checkbox, plus a per-symbol pip size list. The constructor copies these
 * values from ReceiverData, and EnabledList is derived from the checkbox states. The button
 * command opens a modal list editor and, only if the dialog is confirmed, copies its rows back
 * into PipSizeList.
 */
using Common.Localization;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton.Two;
using WelroTor.Lib.UI.Windows.Modal;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.FilteringRules
{
    public class FilteringRulesViewModel : WelroTor.Lib.UI.BaseViewModel, ILocalizationNode
    {
        /// <summary>
        /// Created on first access to ButtonClickCommand and reused after that.
        /// </summary>
        private RelayCommand _buttonClickCommand;
        private double[] _numericValues;
        private bool[] _enabledList;
        private CheckboxViewModel[] _checkboxContext;

        public RelayCommand ButtonClickCommand
        {
            get
            {
                // The command parameter is ignored; every execution opens the same dialog.
                return this._buttonClickCommand ?? (this._buttonClickCommand = new RelayCommand(obj =>
                {
                    OpenModal();
                }));
            }
        }

        public ListViewerTwoItemList PipSizeList { get; set; }

        /// <summary>
        /// Index 0 of NumericValues and CheckboxContext is the price gap and index 1 is the order
        /// age; Save reads them by the same positions.
        /// </summary>
        public FilteringRulesViewModel(ReceiverData data)
        {
            NumericValues = new double[]
            {
                data.PriceDifferencePips,
                data.ExpirationMinutes
            };

            // The second checkbox shows the inverse of IsEnableIgnoreTimeOrders, so it is checked
            // when that flag is false.
            CheckboxContext = new[]
            {
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_0,
                    IsCheckedProperty = data.IsEnableMaxDiffPrice
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_1,
                    IsCheckedProperty = !data.IsEnableIgnoreTimeOrders
                }
            };

            // EnabledList follows the checkbox states and raises property changes under the
            // EnabledList name.
            EnabledList = Helpers.GetEnabledList(CheckboxContext, (val) => OnPropertyChanged(val), nameof(EnabledList));

            // The pip size list starts from the saved ValuePipsSize, and the dialog edits it
            // later.
            PipSizeList = new ListViewerTwoItemList(data.ValuePipsSize);
        }

        /// <summary>
        /// Commas in the pip value become dots, so "0,01" is stored as "0.01" whatever the input
        /// culture.
        /// </summary>
        private ListViewerTwoItem CreateAccount(params string[] values)
        {
            // At least two values are needed, because the second one is the pip size and is
            // rewritten here.
            values[1] = values[1].Replace(",", ".");
            return new ListViewerTwoItem(values);
        }

        private void OpenModal()
        {
            // The editor gets the current list, two columns and CreateAccount as the row factory.
            // Only the second column has a check, double.TryParse, which uses the current culture;
            // in a culture with a comma decimal, "0,01" passes and is stored as "0.01".
            ListViewerViewModel vmContext = new ListViewerViewModel((values) => CreateAccount(values),
                PipSizeList, 2, "Two")
            {
                Placeholders = new string[]
                {
                    PlaceholderOne,
                    PlaceholderTwo
                },
                ButtonText = ButtonAdd,
                HeaderContexts = new[]
                {
                    new HeaderViewModel(HeaderOne),
                    new HeaderViewModel(HeaderTwo)
                },
                IsValidsPredicates = new System.Func<string, bool>[]
                {
                    null,
                    s => double.TryParse(s, out _)
                }
            };

            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            bool? result = ModalWindow.ShowDialog(new ListViewer(vmContext, new TextBoxTwoWithButton
                {
                    Margin = new System.Windows.Thickness(0, 10, 0, 10)
                }), ModalTitle);

            // Only a confirmed dialog replaces the list; cancelling or closing keeps the earlier
            // entries.
            if (result == true)
            {
                // The list is cleared and refilled in place rather than replaced, so the
                // PipSizeList reference stays the same.
                PipSizeList.Clear();

                // Items are cast with as, so an entry that is not a ListViewerTwoItem would be
                // added as null.
                foreach (var accounts in vmContext.Collection)
                    PipSizeList.Add(accounts as ListViewerTwoItem);
            }
        }

        /// <summary>
        /// Set runs only when the whole array is replaced; writing to one element raises no change
        /// notification.
        /// </summary>
        public double[] NumericValues
        {
            get => this._numericValues;
            set => this.Set(ref this._numericValues, value);
        }

        /// <summary>
        /// Built by Helpers.GetEnabledList from CheckboxContext, so it should be rebuilt whenever
        /// CheckboxContext is replaced.
        /// </summary>
        public bool[] EnabledList
        {
            get => this._enabledList;
            set => this.Set(ref this._enabledList, value);
        }

        public CheckboxViewModel[] CheckboxContext
        {
            get => this._checkboxContext;
            set => this.Set(ref this._checkboxContext, value);
        }
        /// <summary>
        /// Texts for the two filter checkboxes, in the same order as CheckboxContext.
        /// </summary>
        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_0 = new LocalizationItem("The max difference between the Source open price and current market price is", nameof(Checkbox_0));
            public static LocalizationItem Checkbox_1 = new LocalizationItem("Ignore orders that were opened", nameof(Checkbox_1));
        }

        /// <summary>
        /// Title, placeholders, button and column headers for the pip size dialog.
        /// </summary>
        public static LocalizationItem ModalTitle = new LocalizationItem("Pips size", nameof(ModalTitle));
        public static LocalizationItem PlaceholderOne = new LocalizationItem("Symbol", nameof(PlaceholderOne));
        public static LocalizationItem PlaceholderTwo = new LocalizationItem("Pips:", nameof(PlaceholderTwo));
        public static LocalizationItem ButtonAdd = new LocalizationItem("Add", nameof(ButtonAdd));
        public static LocalizationItem HeaderOne = new LocalizationItem("Symbol", nameof(HeaderOne));
        public static LocalizationItem HeaderTwo = new LocalizationItem("Pip size", nameof(HeaderTwo));
    }
}
