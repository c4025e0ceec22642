/*
 * Holds the state behind the custom lot size control: an on/off switcher, the selected mode and
 * one numeric value per mode. InitProperty must run before SetData, because SetData relies on the
 * switcher and the array that InitProperty creates. The control reads the selection and
 * GetSelectedValue when saving.
 */
using System;
using Common.Dependency.Terminal;
using Common.Localization;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtCustomLotSize
{
    public class CtCustomLotSizeViewModel : WelroTor.Lib.UI.BaseViewModel
    {
        /// <summary>
        /// Remembers the mode chosen before the switcher was turned off, so turning it back on
        /// restores that mode.
        /// </summary>
        private CtCustomLotSizeTypes _tmpSelectedItem;
        private SettingSwitcherViewModel _switcherProperty;
        private CtCustomLotSizeTypes _selectedItemProperty;
        private double[] _numericValues;

        public CtCustomLotSizeViewModel(CtReceiverData data)
        {
            InitProperty();
            SetData(data);
        }

        private void InitProperty()
        {
            SwitcherProperty = new SettingSwitcherViewModel(false, value =>
            {
                if (!value)
                {
                    _tmpSelectedItem = SelectedItemProperty;
                    SelectedItemProperty = CtCustomLotSizeTypes.None;
                }
                else
                {
                    SelectedItemProperty = _tmpSelectedItem;
                }
            });
            // Two slots, one per mode, indexed by the enum's numeric value. Both start at 1 so
            // that each mode has a value before the user edits it.
            NumericValues = new[]
            {
                1.0,
                1.0
            };
            SelectedItemProperty = CtCustomLotSizeTypes.None;
        }

        private void SetData(CtReceiverData data)
        {
            // A multiplier of exactly 1 with no fixed lot means no custom sizing. In that case the
            // switcher stays off and the mode stays None.
            if (data.LotMultiplier == 1 && !data.UseFixedLot)
            {
                return;
            }

            SwitcherProperty.IsOnChecked = true;
            // A fixed lot takes priority over the multiplier. Example: UseFixedLot true with
            // LotSize 0.5 selects Always with 0.5. LotMultiplier 2 without a fixed lot selects
            // Multiply with 2. UseFixedLot true with LotSize 0 and multiplier 1 turns the switcher
            // on but selects no mode.
            if (data.UseFixedLot && data.LotSize > 0)
            {
                SetValue(CtCustomLotSizeTypes.Always, data.LotSize);
            }
            else if (data.LotMultiplier != 1)
            {
                SetValue(CtCustomLotSizeTypes.Multiply, data.LotMultiplier);
            }
        }

        private void SetValue(CtCustomLotSizeTypes type, decimal value)
        {
            SelectedItemProperty = type;
            // The decimal is held as a double for the numeric inputs, and GetSelectedValue
            // converts it back to decimal.
            NumericValues[(int)type] = (double)value;
        }

        public decimal GetSelectedValue()
        {
            return Convert.ToDecimal(NumericValues[(int)SelectedItemProperty]);
        }

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        public CtCustomLotSizeTypes SelectedItemProperty
        {
            get => _selectedItemProperty;
            set => Set(ref _selectedItemProperty, value);
        }

        public double[] NumericValues
        {
            get => _numericValues;
            set => this.Set(ref _numericValues, value);
        }
    }
}
