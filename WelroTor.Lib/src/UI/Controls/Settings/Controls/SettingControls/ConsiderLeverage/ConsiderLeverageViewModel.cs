/*
 * Wraps the switch view model for the leverage setting, built once from the initial on/off value.
 * The owning control reads its IsOnChecked state when saving.
 */
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.ConsiderLeverage
{
    public class ConsiderLeverageViewModel : BaseViewModel
    {
        private SettingSwitcherViewModel _switcherProperty;
        public ConsiderLeverageViewModel(bool isOn)
        {
            SwitcherProperty = new SettingSwitcherViewModel(isOn);
        }

        #region properties

        public SettingSwitcherViewModel SwitcherProperty
        {
            get { return _switcherProperty; }
            set { Set(ref _switcherProperty, value); }
        }
        #endregion
    }
}
