/*
 * Provides the emergency-stop setting control. The constructor hands the caller's change callback
 * to a new view model that owns the switch. Save writes nothing to the terminal and returns true,
 * so the setting's state reaches the caller only through that callback.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;
using System;
using WelroTor.Lib.Data.Expert;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.UseEmergencyStop
{
    public partial class UseEmergencyStop : UserControl, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Use emergency stop", nameof(Label));

        public static List<SearchItem> GetTags(RoleType c = RoleType.None)
        {
            // Search tags are parsed from this control type and its view model type. The role
            // argument is not used.
            return Helpers.ParseTags(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType, typeof(UseEmergencyStopViewModel));
        }

        public UseEmergencyStopViewModel Context => DataContext as UseEmergencyStopViewModel;
        public UseEmergencyStop(Action<bool> changer)
        {
            InitializeComponent();
            // The callback is not stored on the control itself. It goes straight into the view
            // model's switcher.
            DataContext = new UseEmergencyStopViewModel(changer);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            return true;
        }
    }
}
