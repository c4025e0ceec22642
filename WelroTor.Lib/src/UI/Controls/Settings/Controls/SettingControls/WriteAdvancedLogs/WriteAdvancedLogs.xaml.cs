/*
 * Builds the settings control that turns advanced logging on or off. The constructor copies the
 * ShowAdvancedLogs flag from the expert data into a switcher view model. The user then toggles the
 * switch, and Save writes its state back to the terminal's expert data.
 */
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Controls.Settings.Models;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WriteAdvancedLogs
{
    /// <summary>
    /// Write advanced logs
    /// </summary>
    public partial class WriteAdvancedLogs : ISettingControl
    {
        /// <summary>
        /// Label
        /// </summary>
        public static LocalizationItem Label = new LocalizationItem("Write advanced logs", nameof(Label));

        /// <summary>
        /// Info
        /// </summary>
        public static LocalizationItem Info = new LocalizationItem("Advanced logs are detailed descriptions of the clients’ actions.\n\nYou can use logs when the problem has occurred. They allow finding the actions that led to the software failure.\n\nBe careful with this feature because it requires a lot of space on your hard disk.", nameof(Info));

        /// <summary>
        /// Получить теги
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<SearchItem> GetTags(RoleType type = default(RoleType))
        {
            // Hands the class found by reflection to the tag parser, so the search tags come from
            // this control's own type.
            return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);
        }

        /// <summary>
        /// Context
        /// </summary>
        public WriteAdvancedLogsViewModel Context => DataContext as WriteAdvancedLogsViewModel;

        /// <inheritdoc />
        public WriteAdvancedLogs(ExpertData data)
        {
            InitializeComponent();

            // The view model receives a copy of the flag, so toggling the switch changes nothing
            // in the expert data until Save runs.
            DataContext = new WriteAdvancedLogsViewModel(data.ShowAdvancedLogs);
        }

        /// <inheritdoc />
        public bool Save(ITerminalViewModel terminal)
        {
            // Context is read through DataContext, so this relies on the data context still being
            // the view model set in the constructor.
            terminal.ExpertData.ShowAdvancedLogs = Context.SwitcherProperty.IsOnChecked;

            // Always reports success, since a plain on or off value has nothing to validate.
            return true;
        }
    }
}
