/*
 * Holds the editable state of a lot-size filter: three numbers (minimum lot, maximum lot, maximum
 * lot sum) and three checkboxes, all seeded from the receiver data. Two change handlers keep the
 * minimum below the maximum by moving the other bound 0.01 away. EnabledList is built by a helper
 * from the checkboxes, and the helper is given OnPropertyChanged so it can raise notifications for
 * that list.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Localization;
using System;


namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilterLotSize
{
    public class FilterLotSizeViewModel: BaseViewModel, ILocalizationNode
    {
        #region Properties
        private Action<double>[] _numericChangeHandlers;
        public Action<double>[] NumericChangeHandlers
        {
            get { return _numericChangeHandlers; }
            set { Set(ref _numericChangeHandlers, value); }
        }

        private double[] _numericValues;
        public double[] NumericValues
        {
            get { return _numericValues; }
            set { Set(ref _numericValues, value); }
        }
        /// <summary>
        /// The array is changed in place, so the property keeps the same reference and the change
        /// notification has to be raised by hand.
        /// </summary>
        private void SetNumeric(int index, double value) {
            NumericValues[index] = value;
            OnPropertyChanged("NumericValues");
        }

        private bool[] _enabledList;
        public bool[] EnabledList
        {
            get { return _enabledList; }
            set { Set(ref _enabledList, value); }
        }

        private CheckboxViewModel[] _checkboxContext;
        public CheckboxViewModel[] CheckboxContext
        {
            get { return _checkboxContext; }
            set { Set(ref _checkboxContext, value); }
        }
        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_0 = new LocalizationItem(@"Ignore orders with the lot size", nameof(Checkbox_0));
            public static LocalizationItem Checkbox_1 = new LocalizationItem(@"Ignore new orders if a total sum of current orders lots is at least", nameof(Checkbox_1));
            public static LocalizationItem Checkbox_1_0 = new LocalizationItem(@"Include pending orders into lot sum calculation", nameof(Checkbox_1_0));
        }
        #endregion

        public FilterLotSizeViewModel(BaseReceiverData data)
        {
            NumericValues = new double[] {
                Convert.ToDouble(data.MinLotSize), // 0
                Convert.ToDouble(data.MaxLotSize), // 1
                Convert.ToDouble(data.MaxLotSum), // 2
            };

            // The first box is checked if either lot bound is non-zero. The second is checked if a
            // lot sum limit is set. The third follows the pending-orders flag directly.
            CheckboxContext = new CheckboxViewModel[3] {
                new CheckboxViewModel() { CheckboxTextProperty = Checkboxes.Checkbox_0, IsCheckedProperty = data.MinLotSize != 0 || data.MaxLotSize != 0 },
                new CheckboxViewModel() { CheckboxTextProperty = Checkboxes.Checkbox_1, IsCheckedProperty = data.MaxLotSum != 0 },
                new CheckboxViewModel() { CheckboxTextProperty = Checkboxes.Checkbox_1_0, IsCheckedProperty = data.ConsiderPendingInMaxLotSum },
            };

            // Only indexes 0 and 1 have handlers. The lot sum at index 2 has no bound check.
            NumericChangeHandlers = new Action<double>[2] {
                value => {
                    // A minimum of 0 never moves the maximum.
                    if (value >= NumericValues[1] && value != 0) {
                        // Example: the minimum is set to 1.5 while the maximum is 1.2, so the
                        // maximum becomes round(1.51, 2) = 1.51.
                        SetNumeric(1, Math.Round(value += 0.01, 2));
                    }
                },
                value => {
                    if (value <= NumericValues[0]) {
                        // Example: the maximum is set to 1.0 while the minimum is 1.0, so the
                        // minimum becomes 0.99. A maximum of 0.005 gives a negative difference, so
                        // the minimum is clamped to 0.
                        SetNumeric(0, value - 0.01 < 0 ? 0 : Math.Round(value -= 0.01, 2));
                    }
                }
            };
        
            EnabledList = Helpers.GetEnabledList(CheckboxContext, OnPropertyChanged, nameof(EnabledList));
        }
    }
}
