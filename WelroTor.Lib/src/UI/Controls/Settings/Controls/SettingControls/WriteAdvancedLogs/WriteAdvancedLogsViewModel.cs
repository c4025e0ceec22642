/*
 * Holds the switcher view model behind the advanced logs toggle, created once from the initial on
 * or off state.
 */
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WriteAdvancedLogs
{
    /// <inheritdoc />
    public class WriteAdvancedLogsViewModel : BaseViewModel
    {
        /// <inheritdoc />
        public WriteAdvancedLogsViewModel(bool isOn)
        {
            SwitcherProperty = new SettingSwitcherViewModel(isOn, null);
        }

        #region Property

        /*SwitcherProperty*/
        private SettingSwitcherViewModel _switcherProperty;
        /// <inheritdoc />
        public SettingSwitcherViewModel SwitcherProperty
        {
            get { return _switcherProperty; }
            // Assignment goes through the base class's Set helper rather than writing the field
            // directly.
            set { Set(ref _switcherProperty, value); }
        }

        #endregion
    }
}
