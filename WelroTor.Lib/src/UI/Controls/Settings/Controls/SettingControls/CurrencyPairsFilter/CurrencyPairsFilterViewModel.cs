/*
 * View model for the currency pair filter. It loads the mode and symbols from the receiver data,
 * shows them joined in a placeholder, and lets the user add a pair from a text box or edit the
 * full list in a modal. The switcher's callback stores the selected mode while the filter is off
 * and puts it back when the filter is turned on.
 */
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CurrencyPairsFilter
{
    using Common.Localization;
    using Data.Expert.Receiver;
    using System.Windows;

    public class CurrencyPairsFilterViewModel : BaseViewModel, ILocalizationNode
    {
        public static LocalizationItem ModalTitle = new LocalizationItem("Edit currency pairs", nameof(ModalTitle));

        public static LocalizationItem ListPlaceholder = new LocalizationItem("Currency pair", nameof(ListPlaceholder));

        public class Buttons : LocalizationNode
        {
            public static LocalizationItem Add = new LocalizationItem("Add", nameof(Add));

            public static LocalizationItem Open = new LocalizationItem("Open", nameof(Open));
        }

        private RelayCommand _buttonCommand;
        private RelayCommand _textBoxEnterCommand;
        /// <summary>
        /// Holds the mode while the switcher is off. If the switcher started off, this is still the
        /// enum default when the filter is turned on.
        /// </summary>
        private CurrencyPairsFilterTypes _tmpSelectedItem;
        private SettingSwitcherViewModel _switcherProperty;
        private CurrencyPairsFilterTypes _selectedItemProperty;
        private string _text;
        private string _buttonText;
        private string _placeholder;

        /// <summary>
        /// This command and TextBoxEnterCommand do the same thing, so the button and the Enter key
        /// behave alike.
        /// </summary>
        public RelayCommand ButtonCommand => _buttonCommand ?? 
                                             (_buttonCommand = new RelayCommand(_ => { CreateAndOpen(); }));

        public RelayCommand TextBoxEnterCommand => _textBoxEnterCommand ?? 
                                             (_textBoxEnterCommand = new RelayCommand(_ => { CreateAndOpen(); }));

        public ListViewerItemList<ListViewerItem> CurrencyPairList { get; set; }

        private bool _isValid = true;

        public CurrencyPairsFilterViewModel(BaseReceiverData data)
        {
            ButtonText = Buttons.Open;
            CurrencyPairList = new ListViewerItemList<ListViewerItem>();
            // If both lists have entries, the allowed list wins and the disallowed symbols are not
            // loaded.
            bool isOn = data.AllowedSymbols.Count > 0;
            bool isOff = data.DisallowedSymbols.Count > 0;
            if (isOn)
            {
                SelectedItemProperty = CurrencyPairsFilterTypes.CopyOn;
                foreach (var symbol in data.AllowedSymbols) CurrencyPairList.Add(new ListViewerItem(symbol));
            }
            else if (isOff)
            {
                SelectedItemProperty = CurrencyPairsFilterTypes.CopyOff;
                foreach (var symbol in data.DisallowedSymbols) CurrencyPairList.Add(new ListViewerItem(symbol));
            }

            // The placeholder shows the current pairs joined into one string, and OpenModal
            // refreshes it after edits.
            Placeholder = CurrencyPairList.Join();

            // The switcher starts on when either stored list is non-empty.
            SwitcherProperty = new SettingSwitcherViewModel(isOn || isOff, value =>
            {
                if (value)
                {
                    SelectedItemProperty = _tmpSelectedItem;
                }
                else
                {
                    _tmpSelectedItem = SelectedItemProperty;
                    SelectedItemProperty = CurrencyPairsFilterTypes.None;
                }
            });
        }

        private void CreateAndOpen()
        {
            var currencyPair = Text;
            // Non-empty text is added as a new pair and then cleared. Clearing it switches the
            // button label back to Open through the Text setter.
            if (!string.IsNullOrEmpty(Text))
            {
                CurrencyPairList.Add(new ListViewerItem(currencyPair));
                Text = string.Empty;
            }

            // The editor opens whether or not a pair was just added.
            OpenModal();
        }

        private ListViewerItem CreateCurrencyPair(string[] values)
        {
            return new ListViewerItem(values);
        }

        private void OpenModal()
        {
            // The editor has one column with no validation predicates.
            var listViewerViewModel = new ListViewerViewModel(CreateCurrencyPair, CurrencyPairList, 1)
            {
                ButtonText = Buttons.Add,
                Placeholders = new string[] { ListPlaceholder }
            };
            var exceptionModalVm = new ListViewer.ListViewer(listViewerViewModel,
                new Fields.TextBoxField.TextBoxFieldWithButton.TextBoxWithButton
                {
                    Margin = new Thickness(0, 10, 0, 10)
                });
            if (ModalWindow.ShowDialog(exceptionModalVm, ModalTitle))
            {
                // Only a confirmed dialog copies the edited rows back into the list. A cancelled
                // dialog leaves the list and the placeholder as they were.
                CurrencyPairList.Refill(exceptionModalVm.Context.Collection);
                Placeholder = CurrencyPairList.Join();
            }
        }

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        public CurrencyPairsFilterTypes SelectedItemProperty
        {
            get => _selectedItemProperty;
            set => Set(ref _selectedItemProperty, value);
        }

        public string Text
        {
            get => _text;
            set
            {
                Set(ref _text, value);
                // The label tracks the text: Open when the text is empty, Add otherwise, matching
                // what CreateAndOpen does.
                ButtonText = string.IsNullOrEmpty(Text) ? Buttons.Open : Buttons.Add;
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set => Set(ref _isValid, value);
        }

        public string ButtonText
        {
            get => _buttonText;
            set => Set(ref _buttonText, value);
        }

        public string Placeholder
        {
            get => _placeholder;
            set => Set(ref _placeholder, value);
        }
    }
}
