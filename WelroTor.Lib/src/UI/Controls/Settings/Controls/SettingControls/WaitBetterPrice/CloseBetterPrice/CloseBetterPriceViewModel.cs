/*
 * Holds the state behind the close-price options: the selected radio option, four pip values and
 * two checkboxes, one of each pair per waiting option. The constructor loads these from the
 * receiver data but records the stored option only in _tmpSelectedItem. The visible selection
 * changes only through SwitcherChanged, which forces option One while the switch is off and
 * restores the remembered option when it is turned back on.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Checkbox;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.CloseBetterPrice
{
    public class CloseBetterPriceViewModel : BaseViewModel
    {
        #region ctor

        public CloseBetterPriceViewModel(BaseReceiverData data)
        {
            // Indices 0 and 1 are option Two's minimum profit and maximum loss, and indices 2 and
            // 3 are option Three's; by default profit is 0 and loss is 1 pip.
            NumericValues = new double[] { 0, 1, 1, 1 };
            // Both checkboxes are created before any selection is set, because the
            // SelectedItemProperty setter dereferences both.
            CheckboxContextOne = new CheckboxViewModel { CheckboxTextProperty = CloseBetterPrice.Checkboxes.Checkbox_0 };
            CheckboxContextTwo = new CheckboxViewModel { CheckboxTextProperty = CloseBetterPrice.Checkboxes.Checkbox_1 };

            // None and any other stored value leave the remembered choice at the enum
            // default.
            switch (data.WaitForCloseType)
            {
                case Common.Primitives.Enums.WaitForCloseTypes.Master:
                    {
                        _tmpSelectedItem = CloseBetterPriceTypes.Two;
                        NumericValues[0] = data.MinProfitPipsWhileWaitForClose;
                        NumericValues[1] = data.MaxLosesInPipsWhileWaitForClose;
                        // No separate flag is read: the box shows as checked exactly when a
                        // nonzero loss limit was stored.
                        CheckboxContextOne.IsCheckedProperty = data.MaxLosesInPipsWhileWaitForClose != 0;
                    }
                    break;

                case Common.Primitives.Enums.WaitForCloseTypes.BreakEven:
                    {
                        _tmpSelectedItem = CloseBetterPriceTypes.Three;
                        NumericValues[2] = data.MinProfitPipsWhileWaitForClose;
                        NumericValues[3] = data.MaxLosesInPipsWhileWaitForClose;
                        CheckboxContextTwo.IsCheckedProperty = data.MaxLosesInPipsWhileWaitForClose != 0;
                    }
                    break;
            }
        }

        #endregion

        #region _tmpSelectedItem

        //if the switherIsChecked - we want to save the last selected in the property 
        CloseBetterPriceTypes _tmpSelectedItem;

        #endregion

        #region IsEnabledProperty

        bool _isEnabledProperty;

        public bool IsEnabledProperty
        {
            get => _isEnabledProperty;
            set => Set(ref _isEnabledProperty, value);
        }

        /// <summary>
        /// IsEnabledProperty is assigned first so that, when the switch turns on, the setter does
        /// not force the restored option back to One.
        /// </summary>
        public void SwitcherChanged(bool value)
        {
            IsEnabledProperty = value;

            if (!value)
            {
                // The current choice is saved before it is overwritten, so toggling off and on
                // returns to it. For example, with Three selected, switching off shows One and
                // switching on shows Three again.
                _tmpSelectedItem = SelectedItemProperty;
                SelectedItemProperty = CloseBetterPriceTypes.One;
                return;
            }

            SelectedItemProperty = _tmpSelectedItem;
        }

        #endregion

        #region SelectedItemProperty

        CloseBetterPriceTypes _selectedItemProperty;

        public CloseBetterPriceTypes SelectedItemProperty
        {
            get => _selectedItemProperty;
            set
            {
                //if switcher isn't checked - the first radio option must be checked
                if (!IsEnabledProperty && value != CloseBetterPriceTypes.One)
                {
                    Set(ref _selectedItemProperty, CloseBetterPriceTypes.One);
                }
                else
                {
                    Set(ref _selectedItemProperty, value);
                }

                // Each checkbox is enabled only while its own option is selected; the stored value
                // is read here, so a forced One disables both.
                CheckboxContextOne.IsEnabledProperty = SelectedItemProperty == CloseBetterPriceTypes.Two;
                CheckboxContextTwo.IsEnabledProperty = SelectedItemProperty == CloseBetterPriceTypes.Three;

                // Raised so that bindings on the two checkbox contexts refresh together with the
                // selection.
                OnPropertyChanged(nameof(CheckboxContextOne));
                OnPropertyChanged(nameof(CheckboxContextTwo));
            }
        }

        #region Checkboxes

        public CheckboxViewModel CheckboxContextOne
        {
            get => _checkboxContextOne;
            set => Set(ref _checkboxContextOne, value);
        }

        public CheckboxViewModel CheckboxContextTwo
        {
            get => _checkboxContextTwo;
            set => Set(ref _checkboxContextTwo, value);
        }

        CheckboxViewModel _checkboxContextOne;
        CheckboxViewModel _checkboxContextTwo;

        #endregion

        /// <summary>
        /// The array is assigned only in the constructor; element writes go straight into it and
        /// raise no change notification for this property.
        /// </summary>
        public double [] NumericValues
        {
            get => _numericValues;
            set => Set(ref _numericValues, value);
        }

        private double[] _numericValues;

        #endregion
    }
}
