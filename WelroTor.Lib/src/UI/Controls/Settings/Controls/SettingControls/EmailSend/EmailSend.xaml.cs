/*
 * Turns error email notifications on or off and stores the address to send them to. The view model
 * fills the address from the expert data, or from the registry service's email when the stored
 * address is blank. Save writes the on/off flag and, when on, either the typed address or the
 * registry address. Save returns false when no address is available or the typed one failed
 * validation.
 */
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.EmailSend
{
    using Common.Dependency;
    using Common.Dependency.Registry;
    using Common.Dependency.Terminal;
    using Common.Localization;
    using Data.Expert;
    using Services.Email;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Reflection;

    /// <summary>
    /// Interaction logic for EmailSend.xaml
    /// </summary>
    public partial class EmailSend : UserControl, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Send an email notification", nameof(Label));

        public static LocalizationItem HelpQuestions = new LocalizationItem("Enable this option and enter your email address to receive notifications of unsuccessful copying.", nameof(HelpQuestions));

        public static List<SearchItem> GetTags(Common.Primitives.Enums.RoleType a = default)
        {
            return Helpers.ParseTags(new[] { MethodBase.GetCurrentMethod()?.DeclaringType });
        }

        public EmailSendViewModel Context => DataContext as EmailSendViewModel;

        public EmailSend(ExpertData data)
        {
            InitializeComponent();
            DataContext = new EmailSendViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var expertData = terminal.ExpertData;
            expertData.IsEmailSend = Context.SwitcherProperty.IsOnChecked;
            // When notifications are off, the stored address is left unchanged.
            if (!expertData.IsEmailSend) return true;

            var email = Context.EmailTextContext.Text;

            // A blank or whitespace-only entry falls back to the registry email. The save fails
            // only if that is empty too.
            if (string.IsNullOrWhiteSpace(email))
            {
                if (!string.IsNullOrEmpty(Context.EmailFromRegistry()))
                {
                    expertData.EmailToSendErrors = Context.EmailFromRegistry();
                    return true;
                }

                return false;
            }

            // IsValid is recomputed only by EmailChangeHandler when the text changes. Text loaded
            // at construction therefore counts as valid until it is edited.
            if (!Context.EmailTextContext.IsValid) return false;
            expertData.EmailToSendErrors = email;
            return true;
        }
    }

    public class EmailSendViewModel : BaseViewModel
    {
        private readonly IRegistryService _registryService;

        public static LocalizationItem ButtonText = new LocalizationItem("Update", nameof(ButtonText));

        private RelayCommand<Fields.TextBoxField.Context.TextBoxContext> _emailChangeHandler;
        private SettingSwitcher.SettingSwitcherViewModel _switcherProperty;
        private Fields.TextBoxField.Context.TextBoxContext _emailTextContext;

        /// <summary>
        /// Each text change re-checks the address with EmailChecker and stores the result on the
        /// text box context.
        /// </summary>
        public RelayCommand<Fields.TextBoxField.Context.TextBoxContext> EmailChangeHandler => _emailChangeHandler ??
                                                            (_emailChangeHandler = new RelayCommand<Fields.TextBoxField.Context.TextBoxContext>(
                                                                execute: tbContext => { tbContext.IsValid = EmailChecker.IsValid(tbContext.Text); }, canExecute: null));

        public EmailSendViewModel(ExpertData data)
        {
            // This must be assigned before the next statement, because EmailFromRegistry reads
            // _registryService.
            _registryService = Host.GetService<IRegistryService>();

            // The stored address is used when it is not blank. Otherwise the registry address is
            // used, and if both are blank the field starts empty.
            var email = string.IsNullOrWhiteSpace(data.EmailToSendErrors)
                ? string.IsNullOrWhiteSpace(EmailFromRegistry()) ? string.Empty : EmailFromRegistry()
                : data.EmailToSendErrors;

            // The placeholder shows the registry address, which is what Save falls back to when
            // the field is left blank.
            EmailTextContext = new Fields.TextBoxField.Context.TextBoxContext
            {
                IsValid = true,
                Text = email,
                Placeholder = EmailFromRegistry(),
                TextChangedHandler = EmailChangeHandler
            };

            // No callback is passed, so Save reads the switcher state directly.
            SwitcherProperty = new SettingSwitcher.SettingSwitcherViewModel(data.IsEmailSend, null);
        }

        public string EmailFromRegistry()
        {
            return _registryService.Email;
        }

        public SettingSwitcher.SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        public Fields.TextBoxField.Context.TextBoxContext EmailTextContext
        {
            get => _emailTextContext;
            set => Set(ref _emailTextContext, value);
        }
    }
}
