/*
 * Settings row that switches writing expert logs to a file and offers a button that opens the
 * terminal's log viewer. The view model is built from the expert data. Save copies the switch
 * state back onto the terminal's expert data and returns true.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Models;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Controls.LogItemSearch;
using System.Reflection;
using Common.Localization;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile
{
    public partial class WriteLogsToFile : UserControl, ISettingControl
    {
        public static List<SearchItem> GetTags(RoleType c = RoleType.None)
        {
            // Tags are parsed from this control, its view model and the log search control. The
            // role argument is not used.
            return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType, typeof(WriteLogsToFileViewModel), typeof(LogItemSearch));
        }

        public WriteLogsToFileViewModel Context => DataContext as WriteLogsToFileViewModel;
        public WriteLogsToFile(ExpertData data)
        {
            InitializeComponent();
            DataContext = new WriteLogsToFileViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            // This relies on DataContext still being the view model set in the constructor;
            // otherwise Context is null here.
            terminal.ExpertData.WriteLoggingFileExperts = Context.SwitcherProperty.IsOnChecked;
            return true;
        }

        public static LocalizationItem Label = new LocalizationItem("Save logs to a file", nameof(Label));
        public static LocalizationItem ButtonText = new LocalizationItem("Open trading platform logs", nameof(ButtonText));
    }
}
