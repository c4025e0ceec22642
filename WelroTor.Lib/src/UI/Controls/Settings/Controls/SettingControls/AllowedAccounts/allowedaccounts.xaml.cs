/*
 * Settings control that lets the user limit copying to a list of account numbers. The constructor
 * builds AllowedAccountsViewModel from IExpertData, which loads the stored account string into
 * AccountList and restores the switcher and checkbox states. The single button adds any typed
 * number and then opens a modal list editor, or only opens the editor when nothing is typed. When
 * the modal is confirmed, its collection is refilled into AccountList and the placeholder summary
 * is rebuilt. Save writes the switcher, the stringified list and the checkbox back to the
 * terminal's ExpertData, and refuses when the switcher is on but the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Dependency.Data;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AllowedAccounts
{
    public partial class AllowedAccounts : ISettingControl
    {
        #region Init

        /// <summary>
        /// Builds search tags from this control's own type and its view model type through
        /// Helpers.ParseTags; the RoleType argument is not read. GetCurrentMethod()?.DeclaringType
        /// resolves to AllowedAccounts here.
        /// </summary>
        public new static List<SearchItem> GetTags(RoleType type = default)
        {
            return Helpers.ParseTags(new[]
            {
                System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType,
                typeof(AllowedAccountsViewModel)
            });
        }

        /// <summary>
        /// Uses an "as" cast, so this is null whenever DataContext holds anything other than an
        /// AllowedAccountsViewModel.
        /// </summary>
        public AllowedAccountsViewModel Context => DataContext as AllowedAccountsViewModel;

        public AllowedAccounts(IExpertData data)
        {
            InitializeComponent();
            // The view model is built from the stored expert data, so the control opens showing
            // the saved list, switcher and checkbox.
            DataContext = new AllowedAccountsViewModel(data);
        }

        #endregion

        #region Save

        public bool Save(ITerminalViewModel terminal)
        {
            // The list is stringified once and reused for both the check and the stored value.
            // With the switcher on and an empty or whitespace-only string, Save returns false
            // before any ExpertData field is written. For example, switcher on with no accounts
            // fails, while switcher off with no accounts succeeds and stores an empty list.
            var accountList = Context.AccountList.Stringify();
            if (Context.SwitcherProperty.IsOnChecked && string.IsNullOrWhiteSpace(accountList))
                return false;
            // All three fields are written only after the check passes, so a failed save leaves
            // ExpertData unchanged.
            terminal.ExpertData.IsAllowedAccounts = Context.SwitcherProperty.IsOnChecked;
            terminal.ExpertData.AllowedAccounts = accountList;
            terminal.ExpertData.CopyModifyDeleteOAccountAllow = Context.IsCheckedProperty;
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Shared by the inline text field, the switcher and the checkbox shown in the modal.
    /// AccountList is the one store that both the inline add and the modal edit update. Text drives
    /// ButtonText.
    /// </summary>
    public class AllowedAccountsViewModel : BaseViewModel, ILocalizationNode
    {
        public static LocalizationItem Title = new LocalizationItem("Enable copying for accounts:", nameof(Title));
        public static LocalizationItem ModalTitle = new LocalizationItem("Allowed accounts", nameof(ModalTitle));
        public static LocalizationItem ListPlaceholder = new LocalizationItem("Enter number", nameof(ListPlaceholder));
        public static LocalizationItem CheckboxText = new LocalizationItem("Allow \"Modify\" and \"Delete\" of previously copied orders if an account number is disallowed", nameof(CheckboxText));

        public static LocalizationItem HelpQuestions = new LocalizationItem("By default, the software copies orders for each Receiver's terminal account number. If you only need copying for particular accounts, enable this option and specify the account numbers in the list.", nameof(HelpQuestions));

        public class Button : LocalizationNode
        {
            public static LocalizationItem AddAccount = new("Add Account", nameof(AddAccount));
            public static LocalizationItem OpenList = new("Open List", nameof(OpenList));
        }

        private RelayCommand _buttonCommand;

        public RelayCommand ButtonCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding reuses one
                // instance. Non-empty Text is appended to AccountList and cleared before the modal
                // opens, so the new number already appears in the editor. Text made only of spaces
                // counts as non-empty and is added.
                return this._buttonCommand ?? (this._buttonCommand = new RelayCommand(_ =>
                {
                    if (!string.IsNullOrEmpty(this.Text))
                    {
                        this.AccountList.Add(new ListViewerItem(this.Text));
                        // Clearing Text also resets ButtonText to OpenList through the Text
                        // setter.
                        this.Text = string.Empty;
                    }
                    this.OpenModal();
                }));
            }
        }

        public ListViewerItemList<ListViewerItem> AccountList { get; set; }

        public AllowedAccountsViewModel(IExpertData data)
        {
            AccountList = new ListViewerItemList<ListViewerItem>(data.AllowedAccounts);
            // Placeholder holds AccountList.Join() and is rebuilt after each confirmed modal edit.
            Placeholder = AccountList.Join();
            // Text is empty at construction, so the button starts with the OpenList label.
            ButtonText = Button.OpenList;
            IsCheckedProperty = data.CopyModifyDeleteOAccountAllow;
            CheckboxTextProperty = CheckboxText;
            SwitcherProperty = new SettingSwitcherViewModel(data.IsAllowedAccounts);
        }

        /// <summary>
        /// Item factory handed to the modal editor. Only the first entered value is used, matching
        /// the single placeholder the editor is given.
        /// </summary>
        private ListViewerItem CreateAccountHandler(string[] values)
        {
            return new ListViewerItem(values[0]);
        }

        private void OpenModal()
        {
            // The editor receives AccountList itself; the edited result is read back from
            // list.Context.Collection only when the dialog is confirmed.
            var viewModel = new ListViewerViewModel(this.CreateAccountHandler, this.AccountList, 1)
            {
                ButtonText = Button.AddAccount,
                Placeholders = new string[] {ListPlaceholder}
            };
            var list = new ListViewer.ListViewer(viewModel, new TextBoxWithButton()
            {
                Margin = new System.Windows.Thickness(0, 10, 0, 10),
            });
            // The checkbox gets this view model as DataContext, so the flag it shows is the same
            // IsCheckedProperty that Save later stores.
            list.AddControl(new Checkbox.Checkbox()
            {
                DataContext = this,
                Margin = new System.Windows.Thickness(0, 10, 0, 18),
            });
            // AccountList and Placeholder are touched only when the dialog returns true; a
            // cancelled dialog skips both.
            if (ModalWindow.ShowDialog(list, ModalTitle))
            {
                this.AccountList.Refill(list.Context.Collection);
                Placeholder = AccountList.Join();
            }
        }

        //===========================
        //      Properties
        //===========================

        private SettingSwitcherViewModel _switcherProperty;

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => this._switcherProperty;
            set => Set(ref this._switcherProperty, value);
        }

        private string _text;
        private bool _isValid = true;

        public string Text
        {
            get => this._text;
            set
            {
                this.Set(ref this._text, value);
                // Keeps the label in step with what ButtonCommand will do: empty text shows
                // OpenList, and any text shows AddAccount.
                this.ButtonText =
                    string.IsNullOrEmpty(this.Text)
                        ? Button.OpenList
                        : Button.AddAccount;
            }
        }

        public bool IsValid
        {
            get => this._isValid;
            set => Set(ref this._isValid, value);
        }

        private string _buttonText;

        public string ButtonText
        {
            get => this._buttonText;
            set => this.Set(ref this._buttonText, value);
        }

        private string _placeholder;

        public string Placeholder
        {
            get => this._placeholder;
            set => this.Set(ref this._placeholder, value);
        }

        private bool _isCheckedProperty;

        public bool IsCheckedProperty
        {
            get => this._isCheckedProperty;
            set => Set(ref this._isCheckedProperty, value);
        }

        private string _checkboxTextProperty;

        public string CheckboxTextProperty
        {
            get => this._checkboxTextProperty;
            set => Set(ref this._checkboxTextProperty, value);
        }
    }

}
