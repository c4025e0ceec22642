/*
 * Edits the custom lot size setting: a master switch, one selected sizing mode, a number for each
 * mode and two "multiply the result" checkboxes. InitProperty creates defaults first and SetData
 * then maps receiver data onto a single mode; the order matters because SetData writes into the
 * objects InitProperty creates. The selected mode, cast to int, indexes NumericValues, so every
 * mode keeps its own number, and GetSelectedValue reads the active one. Turning the switch off
 * stores the current mode and selects None, and turning it back on restores the stored mode.
 */
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomLotSize
{
    #region using

    using System.Collections.Generic;
    using System.Windows;
    using Common.Localization;
    using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
    using WelroTor.Lib.UI;
    using WelroTor.Lib.UI.Controls.Checkbox;
    using WelroTor.Lib.UI.Controls.Settings.Models;
    using WelroTor.Lib.UI.Controls.SettingSwitcher;
    using WelroTor.Lib.UI.Controls.WarningPanel;

    #endregion

    public class CustomLotSizeViewModel : BaseViewModel, ILocalizationNode
    {
        public static LocalizationItem WarningInfo = new LocalizationItem(
            "Risk management will work only if the Stop Loss level is set. If Stop Loss is not set then the order" +
            " will be opened with the minimal lot allowed by your broker.", "WarningInfo");
        public static LocalizationItem CheckboxText = new LocalizationItem("And multiply the result by", "CheckboxText");

        /// <summary>
        /// Remembers the mode that was selected before the switch was turned off, so turning it
        /// back on can restore it.
        /// </summary>
        private CustomLotSizeTypes _tmpSelectedItem;
        private List<InfoItem>                   _messages;
        private SettingSwitcherViewModel        _switcherProperty;
        private CustomLotSizeTypes              _selectedItemProperty;
        private double[]                        _numericValues;
        private CheckboxViewModel               _checkboxContextBalanceProperty;
        private CheckboxViewModel               _checkboxContextProperty;

        public CustomLotSizeViewModel(ReceiverData data) {
            this.InitProperty();

            this.SetData(data);
        }

        private void InitProperty() {
            this.Messages = new List<InfoItem>
            {
                new InfoItem(WarningInfo, Visibility.Collapsed)
            };

            // Selecting None while the switch is off hides the chosen mode without losing it. The
            // stored mode comes back on the next switch-on.
            this.SwitcherProperty = new SettingSwitcherViewModel(false, value =>
            {
                if(!value) {
                    this._tmpSelectedItem = this.SelectedItemProperty;
                    this.SelectedItemProperty = CustomLotSizeTypes.None;
                }
                else
                    this.SelectedItemProperty = this._tmpSelectedItem;
            });

            // Pairs with the Proportional mode, while the balance checkbox below pairs with
            // ProportionalBalance. Both start disabled and are enabled only by the
            // SelectedItemProperty setter, which uses them, so they must exist before that
            // property is set.
            this.CheckboxContextProperty = new CheckboxViewModel
            {
                CheckboxTextProperty = CheckboxText,
                IsCheckedProperty = false,
                IsEnabledProperty = false
            };
            this.CheckboxContextBalanceProperty = new CheckboxViewModel
            {
                CheckboxTextProperty = CheckboxText,
                IsCheckedProperty = false,
                IsEnabledProperty = false
            };

            // One default per mode slot, six in all; a mode whose int value is 6 or more would
            // throw when it is used as an index.
            this.NumericValues = new double[] {1, 1, 1, 0.1, 1, 1};

            this.SelectedItemProperty = CustomLotSizeTypes.None;
        }

        private void SetData(ReceiverData data) {
            // Data at its defaults (multiplier 1, both risk percentages 0, no fixed lot or
            // auto-adjust) returns early, leaving the switch off and the mode at None.
            if(data.LotMultiplier == 1 && data.RiskPercentage == 0 && data.RiskBalancePercentage == 0)
                if(!data.UseFixedLot && !data.AutoAdjustLotSizeBasedOnAccountEquity && !data.AutoAdjustLotSizeBasedOnBalance)
                    return;

            // Any non-default setting turns the switch on before a mode is picked.
            this.SwitcherProperty.IsOnChecked = true;

            // The order of the branches sets the priority: equity-proportional,
            // balance-proportional, risk percentage, risk of balance, fixed lot, then a bare
            // multiplier. For example, equity auto-adjust with multiplier 2 selects Proportional
            // with value 2 and ticks its checkbox.
            if(data.AutoAdjustLotSizeBasedOnAccountEquity) {
                this.SetValue(CustomLotSizeTypes.Proportional, data.LotMultiplier);
                this.CheckboxContextProperty.IsCheckedProperty = data.LotMultiplier != 1;
            }
            else if(data.AutoAdjustLotSizeBasedOnBalance) {
                this.SetValue(CustomLotSizeTypes.ProportionalBalance, data.LotMultiplier);
                this.CheckboxContextBalanceProperty.IsCheckedProperty = data.LotMultiplier != 1;

            }
            else if(data.RiskPercentage > 0) {
                this.SetValue(CustomLotSizeTypes.Maximum, data.RiskPercentage);
            }
            else if(data.RiskBalancePercentage > 0) {
                this.SetValue(CustomLotSizeTypes.RiskBalance, data.RiskBalancePercentage);
            }
            else if (data.UseFixedLot && data.LotSize > 0) {
                this.SetValue(CustomLotSizeTypes.Always, data.LotSize);
            }
            else if(data.LotMultiplier != 1) {
                this.SetValue(CustomLotSizeTypes.Multiply, data.LotMultiplier);
            }
        }

        /// <summary>
        /// Selects the mode and stores the value in that mode's slot, converting it from decimal to
        /// double.
        /// </summary>
        private void SetValue(CustomLotSizeTypes type, decimal value) {
            this.SelectedItemProperty = type;
            this.NumericValues[(int) type] = decimal.ToDouble(value);
        }

        /// <summary>
        /// Reads the slot of the current mode, so with None selected it returns whatever is stored
        /// in None's slot.
        /// </summary>
        public decimal GetSelectedValue() {
            return System.Convert.ToDecimal(this.NumericValues[(int) this.SelectedItemProperty]);
        }

        public List<InfoItem> Messages
        {
            get => this._messages;
            set => this.Set(ref this._messages, value);
        }

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => this._switcherProperty;
            set => this.Set(ref this._switcherProperty, value);
        }

        public CustomLotSizeTypes SelectedItemProperty
        {
            get => this._selectedItemProperty;
            set {
                // Runs only when Set reports a change. It enables the checkbox that matches the
                // new mode, disables the other one, and then raises change notifications for both,
                // since their references stay the same.
                if(this.Set(ref this._selectedItemProperty, value)) {
                    this.CheckboxContextProperty.IsEnabledProperty = this.SelectedItemProperty == CustomLotSizeTypes.Proportional;
                    this.CheckboxContextBalanceProperty.IsEnabledProperty = this.SelectedItemProperty == CustomLotSizeTypes.ProportionalBalance;
                    this.OnPropertyChanged(nameof(this.CheckboxContextProperty));
                    this.OnPropertyChanged(nameof(this.CheckboxContextBalanceProperty));
                }
            }
        }

        public double[] NumericValues
        {
            get => this._numericValues;
            set => this.Set(ref this._numericValues, value);
        }

        public CheckboxViewModel CheckboxContextBalanceProperty
        {
            get => this._checkboxContextBalanceProperty;
            set => this.Set(ref this._checkboxContextBalanceProperty, value);
        }

        public CheckboxViewModel CheckboxContextProperty
        {
            get => this._checkboxContextProperty;
            set => this.Set(ref this._checkboxContextProperty, value);
        }
    }
}
