/*
 * View model for filtering copied trades by a minimum profit or loss in pips. NumericValues holds
 * the profit threshold at index 0 and the loss threshold at index 1. The switcher starts on if
 * either value is positive. Its callback stores the chosen mode while switched off and restores it
 * when switched back on.
 */
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilteringCurValue
{
    using Data.Expert.Source;

    public class FilteringCurValueViewModel : BaseViewModel
    {
        private SettingSwitcherViewModel _switcherProperty;

        private double[] _numericValues;

        private FilteringCurValueTypes _selectedItemProperty;
        /// <summary>
        /// Holds the mode while the switcher is off. If the switcher started off, it is still the
        /// enum default when the filter is turned on.
        /// </summary>
        private FilteringCurValueTypes _tmpSelectedItem;

        public FilteringCurValueViewModel(BaseSourceData data)
        {
            // A threshold counts only when its flag is set. For example, CopyOnlyProfitableTrades
            // false with MinimumProfitPips 20 gives 0 at index 0.
            NumericValues = new double[]
                {data.CopyOnlyProfitableTrades ? data.MinimumProfitPips : 0, data.CopyOnlyLosingTrades ? data.MinimumLosingPips : 0};
            var isOn = NumericValues[0] > 0 || NumericValues[1] > 0;
            // When both thresholds are positive, profit wins, e.g. {10, 5} selects
            // Profit. If neither is positive the selection stays at its default.
            if (isOn) SelectedItemProperty = NumericValues[0] > 0 ? FilteringCurValueTypes.Profit : NumericValues[1] > 0 ? FilteringCurValueTypes.Loss : FilteringCurValueTypes.None;

            // Switching off stores the current mode and sets None, and switching on restores the
            // stored mode.
            SwitcherProperty = new SettingSwitcherViewModel(isOn, value =>
            {
                if (value)
                {
                    SelectedItemProperty = _tmpSelectedItem;
                }
                else
                {
                    _tmpSelectedItem = SelectedItemProperty;
                    SelectedItemProperty = FilteringCurValueTypes.None;
                }
            });
        }

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        public double[] NumericValues
        {
            get => _numericValues;
            set => Set(ref _numericValues, value);
        }

        public FilteringCurValueTypes SelectedItemProperty
        {
            get => _selectedItemProperty;
            set => Set(ref _selectedItemProperty, value);
        }
    }
}
