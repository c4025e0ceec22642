/*
 * Holds the selected open-price option and two pip values, one for option Two and one for option
 * Four. The constructor works out the stored option from the sign and size of the execution price
 * borders that OpenBetterPrice.Save writes, and keeps it in _tmpSelectedItem. SwitcherChanged
 * shows option One while the switch is off and restores the remembered option when it is turned
 * on.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using System;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.OpenBetterPrice
{
    public class OpenBetterPriceViewModel : BaseViewModel
    {
        #region ctor

        public OpenBetterPriceViewModel(BaseReceiverData data)
        {
            // Index 0 is option Two's pip value and index 1 is option Four's; both default to 1.
            NumericValues = new double[] { 1, 1 };

            // With waiting off, the remembered option stays at the enum default and both pip
            // values keep their defaults.
            if (!data.WaitForOpenPrice)
            {
                return;
            }

            // Only the two top borders are checked here; a zero long border with any other short
            // border falls through to option Four with 0 pips.
            if (data.TopExecutionPriceBorderLong == 0 && data.TopExecutionPriceBorderShort == 10000)
            {
                //default switch box value
                _tmpSelectedItem = OpenBetterPriceTypes.Three;
                return;
            }

            // A negative long border means option Two, so -3 loads as 3 pips; zero or a positive
            // value means option Four.
            if (data.TopExecutionPriceBorderLong < 0)
            {
                _tmpSelectedItem = OpenBetterPriceTypes.Two;
                NumericValues[0] = Math.Abs(Convert.ToDouble(data.TopExecutionPriceBorderLong));
            }
            else
            {
                _tmpSelectedItem = OpenBetterPriceTypes.Four;
                NumericValues[1] = Math.Abs(Convert.ToDouble(data.TopExecutionPriceBorderLong));
            }
        }

        #endregion

        #region _tmpSelectedItem

        //if the switherIsChecked - we want to save the last selected in the property 
        OpenBetterPriceTypes _tmpSelectedItem;
        
        #endregion

        #region IsEnabledProperty

        bool _isEnabledProperty;

        public bool IsEnabledProperty
        {
            get => _isEnabledProperty;
            set => Set(ref _isEnabledProperty, value);
        }

        public void SwitcherChanged(bool value)
        {
            IsEnabledProperty = value;

            if (!value)
            {
                _tmpSelectedItem = SelectedItemProperty;
                SelectedItemProperty = OpenBetterPriceTypes.One;
                return;
            }

            SelectedItemProperty = _tmpSelectedItem;
        }

        #endregion

        #region SelectedItemProperty

        OpenBetterPriceTypes _selectedItemProperty;

        public OpenBetterPriceTypes SelectedItemProperty
        {
            get => _selectedItemProperty;
            set
            {
                //if switcher isn't checked - the first radio option must be checked
                if (!IsEnabledProperty && value != OpenBetterPriceTypes.One)
                {
                    // There are no checkboxes to update here, so the forced One returns at once.
                    Set(ref _selectedItemProperty, OpenBetterPriceTypes.One);
                    return;
                }

                Set(ref _selectedItemProperty, value);
            }
        }

        public double[] NumericValues
        {
            get => _numericValues;
            set => Set(ref _numericValues, value);
        }

        private double[] _numericValues;

        #endregion
    }
}
