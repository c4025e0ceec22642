/*
 * Edits a list of magic numbers together with a mode: copy only the listed numbers, copy all
 * except them, or no filter. The constructor loads the allowed list if it has any entries,
 * otherwise the disallowed list, and picks the mode to match. A switcher sets the mode to None and
 * can restore it later. Text typed into the box is checked as an Int32 and appended to the list,
 * and then a modal list editor opens. When the modal is accepted, the list is refilled and the
 * placeholder is rebuilt.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton;
using WelroTor.Lib.UI.Windows.Modal;
using Common.Localization;
using System;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MagicNumFilter
{
    public class MagicNumFilterViewModel: BaseViewModel, ILocalizationNode
    {
        #region Commands
        private RelayCommand _buttonCommand;
        /// <summary>
        /// The command is created on first access and reused after that. The Enter key command
        /// below follows the same path.
        /// </summary>
        public RelayCommand ButtonCommand => _buttonCommand ?? (_buttonCommand = new RelayCommand(_ =>
        {
            CreateAndOpen();
        }));

        private RelayCommand _textBoxEnterCommand;
        public RelayCommand TextBoxEnterCommand => _textBoxEnterCommand ?? (_textBoxEnterCommand = new RelayCommand(_ =>
        {
            CreateAndOpen();
        }));
        #endregion

        #region Properties
        /// <summary>
        /// Remembers the mode in use when the switcher is turned off, so that turning it back on
        /// restores it. It holds the enum's default value until the switcher is first turned off.
        /// </summary>
        private MagicNumFilterTypes _tmpSelectedItem;

        private SettingSwitcherViewModel _switcherProperty;
        public SettingSwitcherViewModel SwitcherProperty
        {
            get { return _switcherProperty; }
            set { Set(ref _switcherProperty, value); }
        }

        public ListViewerItemList<ListViewerItem> NumberList { get; set; }

        private MagicNumFilterTypes _selectedItemProperty;
        public MagicNumFilterTypes SelectedItemProperty
        {
            get { return _selectedItemProperty; }
            set { Set(ref _selectedItemProperty, value); }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                Set(ref _text, value);

                // An empty box shows Open. Any text shows Add, because the button then appends
                // that text before opening the modal.
                ButtonText = string.IsNullOrEmpty(Text) ? Buttons.Open : Buttons.Add;
            }
        }

        private bool _isValid = true;
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                Set(ref _isValid, value);
            }
        }

        private string _buttonText;
        public string ButtonText
        {
            get { return _buttonText; }
            set { Set(ref _buttonText, value); }
        }

        private string _placeholder;
        public string Placeholder
        {
            get { return _placeholder; }
            set { Set(ref _placeholder, value); }
        }
        #endregion

        #region Labels
        public static LocalizationItem ModalTitle = new LocalizationItem(@"Edit magic numbers", nameof(ModalTitle));
        public class Buttons : LocalizationNode
        {
            public static LocalizationItem Add = new LocalizationItem(@"Add", nameof(Add));
            public static LocalizationItem Open = new LocalizationItem(@"Open", nameof(Open));
        }
        public static LocalizationItem ListPlaceholder = new LocalizationItem(@"Number", nameof(ListPlaceholder));
        #endregion

        public MagicNumFilterViewModel(BaseReceiverData data)
        {
            ButtonText = Buttons.Open;
            NumberList = new ListViewerItemList<ListViewerItem>();

            // If both lists have entries, the allowed list wins and the disallowed list is never
            // shown.
            var On = data.AllowedMagicNumbers.Count > 0;
            var Off = data.DisallowedMagicNumbers.Count > 0;
            if (On)
            {
                SelectedItemProperty = MagicNumFilterTypes.CopyOn;
                foreach (string number in data.AllowedMagicNumbers)
                    NumberList.Add(new ListViewerItem(number));
            }
            else if (Off)
            {
                SelectedItemProperty = MagicNumFilterTypes.CopyOff;
                foreach (string number in data.DisallowedMagicNumbers)
                    NumberList.Add(new ListViewerItem(number));
            }
            // The placeholder shows the current numbers joined with a comma and a space.
            Placeholder = NumberList.Join(", ");

            // The switcher starts on when either list has entries.
            SwitcherProperty = new SettingSwitcherViewModel(
                On || Off,
                value => {
                    if (!value)
                    {
                        _tmpSelectedItem = SelectedItemProperty;
                        SelectedItemProperty = MagicNumFilterTypes.None;
                    }
                    else
                    {
                        SelectedItemProperty = _tmpSelectedItem;
                    }
                });
        }

        private void CreateAndOpen() {
            // With an empty box nothing is added and the modal opens directly.
            if (!string.IsNullOrEmpty(Text)) {
                // Invalid text sets IsValid to false and returns before the modal opens, so the
                // text stays in the box for correction.
                if (!Validator(Text)) {
                    IsValid = false;
                    return;
                }

                NumberList.Add(new ListViewerItem(Text));
                Text = string.Empty;
            }
            IsValid = true;
            OpenModal();
        }

        private bool Validator(string text) {
            // Example: "42" and "-7" pass; "4.2", "abc" and "3000000000" fail. The last one fails
            // because it is above Int32.MaxValue.
            return Int32.TryParse(text, out int _);
        }

        /// <summary>
        /// Used by the modal to build a new list item from the values entered in its input fields.
        /// </summary>
        private ListViewerItem CreateHandler(string[] values) {
            return new ListViewerItem(values);
        }

        private void OpenModal() {
            // The editor gets the current list, the Add label, one placeholder and Validator as
            // the check for its single input.
            var context = new ListViewerViewModel(CreateHandler, NumberList, 1, "") {
                ButtonText = Buttons.Add,
                Placeholders = new string[] { ListPlaceholder },
                IsValidsPredicates = new Func<string, bool>[] { Validator },
            };
            var control = new ListViewer.ListViewer(context, new TextBoxWithButton
            {
                Margin = new Thickness(0, 10, 0, 10),
            });

            // Only when ShowDialog returns true are the edited items copied back into NumberList
            // and the placeholder rebuilt.
            if (ModalWindow.ShowDialog(control, ModalTitle)) {
                NumberList.Refill(control.Context.Collection);
                Placeholder = NumberList.Join(", ");
            }
        }
    }
}
