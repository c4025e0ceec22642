/*
 * Shows the expert's ShowInfoLabels flag as a checkbox and writes it back. The constructor copies
 * the flag into a new CheckboxViewModel, the user toggles that copy, and Save puts the copy's
 * value into the terminal's ExpertData.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.ShowInfoLabels
{
    /// <summary>
    /// Whether the expert shows its info labels on the chart (ShowInfoLabels).
    /// </summary>
    public partial class ShowInfoLabels : UserControl, ISettingControl, ILocalizationNode
    {
        public static LocalizationItem Label = new("Show info labels on the chart", nameof(Label));

        /// <summary>
        /// The tags are parsed from ShowInfoLabels itself, the type that declares this method,
        /// found by reflection at call time.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType a = RoleType.None) => Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);

        public CheckboxViewModel Context => DataContext as CheckboxViewModel;

        public ShowInfoLabels(ExpertData data)
        {
            InitializeComponent();
            DataContext = new CheckboxViewModel { CheckboxTextProperty = Label, IsCheckedProperty = data.ShowInfoLabels };
        }

        public bool Save(ITerminalViewModel terminal)
        {
            // Writes to terminal.ExpertData rather than to the object given to the constructor; it
            // needs DataContext to still be the CheckboxViewModel set there, and returns true in
            // every case.
            terminal.ExpertData.ShowInfoLabels = Context.IsCheckedProperty;
            return true;
        }
    }
}
