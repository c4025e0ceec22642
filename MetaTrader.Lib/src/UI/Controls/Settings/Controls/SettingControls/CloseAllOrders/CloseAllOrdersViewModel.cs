/*
 * Holds the editable state of the close-all-orders panel: two numeric values and two checkboxes,
 * loaded from receiver data. In both arrays, index 0 is the percent-of-balance condition and index
 * 1 is the certain-value condition, and the panel's Save reads them by those indices. Each
 * property is assigned through the base view model's Set, which the bindings depend on for
 * updates.
 */
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CloseAllOrders
{
    #region using

    using System.Globalization;
    using Common.Localization;
    using WelroTor.Lib.Data.Expert.Receiver;
    using WelroTor.Lib.UI;
    using WelroTor.Lib.UI.Controls.Checkbox;
    using WelroTor.Lib.UI.Controls.Settings.Models;

    #endregion

    public class CloseAllOrdersViewModel : BaseViewModel
    {
        /// <summary>
        /// Localized checkbox labels, in the same order as the numeric and checkbox arrays.
        /// </summary>
        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_0 = new LocalizationItem("The profit reaches a certain percent from the account balance", "Checkbox_0");
            public static LocalizationItem Checkbox_1 = new LocalizationItem("The profit reaches a certain value", "Checkbox_1");
        }

        private double[]                    _numericValues;
        private bool[]                      _enabledList;
        private CheckboxViewModel[]         _checkboxContext;
        private bool                        _isEnabledProperty;

        public CloseAllOrdersViewModel(BaseReceiverData data) {
            // The percent comes from a float, while the certain value comes from a string parsed
            // with the invariant culture. Text that cannot be parsed, for example "abc", or a null
            // string yields 0.
            this.NumericValues = new[]
            {
                System.Convert.ToDouble(data.PercentToCloseOrders),
                double.TryParse(data.ValueFromBalance,
                NumberStyles.Any,
                CultureInfo.InvariantCulture, out var doubleValue) ? doubleValue : 0,
            };

            // Each checkbox starts ticked according to the stored flag of its condition.
            this.CheckboxContext = new[]
            {
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_0,
                    IsCheckedProperty = data.IsEnablePercentClose
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_1,
                    IsCheckedProperty = data.IsEnableCertainValue
                }
            };

            // Built after CheckboxContext is assigned, because it is passed that array along with
            // the change-notification callback.
            this.EnabledList = Helpers.GetEnabledList(this.CheckboxContext,
                this.OnPropertyChanged, nameof(this.EnabledList));
        }

        public double[] NumericValues
        {
            get => this._numericValues;
            set => this.Set(ref this._numericValues, value);
        }

        public bool[] EnabledList
        {
            get => this._enabledList;
            set => this.Set(ref this._enabledList, value);
        }

        public CheckboxViewModel[] CheckboxContext
        {
            get => this._checkboxContext;
            set => this.Set(ref this._checkboxContext, value);
        }

        public bool IsEnabledProperty
        {
            get => this._isEnabledProperty;
            set => this.Set(ref this._isEnabledProperty, value);
        }
    }
}
