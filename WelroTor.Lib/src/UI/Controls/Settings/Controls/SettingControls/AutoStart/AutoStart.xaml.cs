/*
 * Shows the auto-start flag as a checkbox and writes it back. The constructor copies
 * IsAutoStartAfterAppLaunch into a new CheckboxViewModel, the user toggles that copy, and Save
 * puts the copy's value into the terminal's ExpertData.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using Common.Dependency.Data;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AutoStart
{
    /// <summary>
    /// Whether the terminal starts copying when the program starts (IsAutoStartAfterAppLaunch).
    /// </summary>
    public partial class AutoStart : UserControl, ISettingControl, ILocalizationNode
    {
        public static LocalizationItem Label = new("Start copying automatically when the program starts", nameof(Label));

        /// <summary>
        /// The tags are parsed from AutoStart itself, the type that declares this method, which
        /// reflection finds when the method is called.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType a = RoleType.None) => Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);

        public CheckboxViewModel Context => DataContext as CheckboxViewModel;

        public AutoStart(IExpertData data)
        {
            InitializeComponent();
            DataContext = new CheckboxViewModel { CheckboxTextProperty = Label, IsCheckedProperty = data.IsAutoStartAfterAppLaunch };
        }

        public bool Save(ITerminalViewModel terminal)
        {
            // Writes to terminal.ExpertData, which need not be the object given to the
            // constructor; Context is null if DataContext was replaced, so Save needs the view
            // model set above. It returns true in every case.
            terminal.ExpertData.IsAutoStartAfterAppLaunch = Context.IsCheckedProperty;
            return true;
        }
    }
}
