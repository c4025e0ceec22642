/*
 * View model for the filtering rules control, holding one minutes value and one checkbox, both
 * loaded from the receiver data in the constructor. Index 0 of each array is what
 * CtFilteringRules.Save reads back.
 */
using Common.Localization;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtFilteringRules
{
    public class CtFilteringRulesViewModel : WelroTor.Lib.UI.BaseViewModel, ILocalizationNode
    {
        private double[] _numericValues;
        private bool[] _enabledList;
        private CheckboxViewModel[] _checkboxContext;

        public CtFilteringRulesViewModel(BaseReceiverData data)
        {
            NumericValues = new double[]
            {
                data.ExpirationMinutes
            };

            CheckboxContext = new[]
            {
                new CheckboxViewModel
                {
                    // The checked state is the inverse of IsEnableIgnoreTimeOrders, matching the
                    // inversion in Save.
                    CheckboxTextProperty = Checkboxes.Checkbox_1,
                    IsCheckedProperty = !data.IsEnableIgnoreTimeOrders
                }
            };

            // Computed once from CheckboxContext by Helpers.GetEnabledList, which also receives
            // OnPropertyChanged and the name EnabledList. Replacing CheckboxContext later does not
            // recompute it.
            EnabledList = Helpers.GetEnabledList(CheckboxContext, OnPropertyChanged, nameof(EnabledList));
        }

        public double[] NumericValues
        {
            get => _numericValues;
            set => this.Set(ref _numericValues, value);
        }

        public bool[] EnabledList
        {
            get => _enabledList;
            set => this.Set(ref _enabledList, value);
        }

        public CheckboxViewModel[] CheckboxContext
        {
            get => _checkboxContext;
            set => this.Set(ref _checkboxContext, value);
        }

        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_1 = new LocalizationItem("Ignore orders that were opened", "Checkbox_1");
        }
    }
}
