/*
 * View model for four order-count filters. Values and checkboxes share indexes: 0 is the buy
 * count, 1 the sell count, 2 the total limit and 3 the per-symbol limit. Two change handlers keep
 * the per-symbol limit at or below the total limit, but only while both of those boxes are
 * checked. EnabledList comes from a helper that is given the checkboxes and OnPropertyChanged.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Localization;
using System;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilterNumOrders
{
    public class FilterNumOrdersViewModel: BaseViewModel, ILocalizationNode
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
        /// Changes the array in place and raises the notification by hand, since the array
        /// reference does not change.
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
            public static LocalizationItem Checkbox_0 = new LocalizationItem(@"Ignore new BUY orders if a current number of opened BUY orders is", nameof(Checkbox_0));
            public static LocalizationItem Checkbox_1 = new LocalizationItem(@"Ignore new SELL orders if a current number of opened SELL orders is", nameof(Checkbox_1));
            public static LocalizationItem Checkbox_2 = new LocalizationItem(@"Ignore new orders if a current number of opened orders is", nameof(Checkbox_2));
            public static LocalizationItem Checkbox_3 = new LocalizationItem(@"Ignore new orders for a symbol if a current number of orders for this symbol is", nameof(Checkbox_3));
        }
        #endregion

        /// <summary>
        /// True only when both the total and per-symbol limit boxes are checked. If either one is
        /// off, the two limits are left independent.
        /// </summary>
        private bool IsMaxNumberOrdersAllOn {
            get { return CheckboxContext[2].IsCheckedProperty && CheckboxContext[3].IsCheckedProperty; }
        }

        public FilterNumOrdersViewModel(BaseReceiverData data)
        {
            // The integer counts are widened to double for the numeric inputs. Save truncates them
            // back to int.
            NumericValues = new double[] {
                data.IgnoreNewOrderBuyCount, // 0
                data.IgnoreNewOrderSellCount, // 1
                data.MaxNumberOfOrders, // 2
                data.MaxNumberOfOrdersPerSymbol, // 3
            };

            // A stored limit of 0 leaves its box unchecked.
            CheckboxContext = new CheckboxViewModel[4] {
                new CheckboxViewModel() { CheckboxTextProperty = Checkboxes.Checkbox_0, IsCheckedProperty = data.IgnoreNewOrderBuy },
                new CheckboxViewModel() { CheckboxTextProperty = Checkboxes.Checkbox_1, IsCheckedProperty = data.IgnoreNewOrderSell },
                new CheckboxViewModel() { CheckboxTextProperty = Checkboxes.Checkbox_2, IsCheckedProperty = data.MaxNumberOfOrders > 0 },
                new CheckboxViewModel() { CheckboxTextProperty = Checkboxes.Checkbox_3, IsCheckedProperty = data.MaxNumberOfOrdersPerSymbol > 0 },
            };

            NumericChangeHandlers = new Action<double>[2] {
                value => {
                    if (IsMaxNumberOrdersAllOn) {
                        if (value < NumericValues[3])
                            SetNumeric(3, value);
                    }
                },
                value => {
                    if (IsMaxNumberOrdersAllOn) {
                        if (value > NumericValues[2])
                            SetNumeric(2, value);
                    }
                },
            };
            EnabledList = Helpers.GetEnabledList(CheckboxContext, OnPropertyChanged, nameof(EnabledList));
        }
    }
}
