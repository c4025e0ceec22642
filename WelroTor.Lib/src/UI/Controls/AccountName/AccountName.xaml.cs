using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Common.Constants;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;

namespace WelroTor.Lib.UI.Controls.AccountName
{
    public class AccountName : UserControl, ILocalizationNode, ISettingControl, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        public static List<SearchItem> GetTags(RoleType a = RoleType.None) => Helpers.ParseTags(new[] { MethodBase.GetCurrentMethod()?.DeclaringType });

        public static LocalizationItem Title = new LocalizationItem("Edit the account name:", "Title");
        public static LocalizationItem HelpQuestion = new LocalizationItem("Enter the account name that will be helpful to you. It will be displayed at this particular account icon.", "HelpQuestion");

        public AccountName()
        {
            InitializeComponent();
        }

        public bool Save(ITerminalViewModel terminal)
        {
            if (!IsValid(terminal.Name))
                return false;

            if (Const.INVALID_FILENAME_CHARS.Any(c => terminal.Name.Contains(c)))
                return false;

            terminal.ExpertData.NameInScheme = terminal.Name;

            return true;
        }

        private bool IsValid(string name) => !string.IsNullOrWhiteSpace(name);

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            var resourceLocater = new Uri("/WelroTor.Lib;component/ui/controls/accountname/accountname.xaml", UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) => _contentLoaded = true;
    }
}
