/*
 * Holds the switcher for the emergency-stop control. The constructor builds a switcher whose
 * starting value is false and passes the caller's callback on to it. Replacing the property raises
 * change notification through the base Set.
 */
using System;
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.UseEmergencyStop
{
    public class UseEmergencyStopViewModel : WelroTor.Lib.UI.BaseViewModel
    {
        private SettingSwitcherViewModel _switcherProperty;

        public UseEmergencyStopViewModel(Action<bool> changer)
        {
            SwitcherProperty = new SettingSwitcherViewModel(false, changer);
        }

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }
    }
}
