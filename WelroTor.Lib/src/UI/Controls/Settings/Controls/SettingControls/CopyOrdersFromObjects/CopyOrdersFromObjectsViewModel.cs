using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyOrdersFromObjects
{
    /// <summary>
    /// View model for the copy orders from objects setting
    /// </summary>
    public class CopyOrdersFromObjectsViewModel : BaseViewModel
    {
        /// <summary>
        /// The view model for a switch button that enables or disables setting
        /// </summary>
        private SettingSwitcherViewModel _switcherProperty;

        /// <summary>
        /// The switch button of the setting
        /// </summary>
        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        /// <summary>
        /// A plain switch with no callback; its state is read only when the panel is saved.
        /// </summary>
        public CopyOrdersFromObjectsViewModel(bool isOn)
        {
            SwitcherProperty = new SettingSwitcherViewModel(isOn);
        }
    }
}
