/*
 * Edits the receiver's maximum order size, where a stored size of 0 means the limit is off. The
 * view model turns the switch on only for a size above 0. Save writes the entered size back when
 * the switch is on and 0 otherwise.
 */
using System.Collections.Generic;
using System.Reflection;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MaximumOrderSize
{
    public partial class MaximumOrderSize : ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Enable the maximum order size", nameof(Label));
        public static LocalizationItem NumericLabel = new LocalizationItem("Maximum size", nameof(NumericLabel));
        
        public static new List<SearchItem> GetTags(RoleType _ = new RoleType())
        {
            return Helpers.ParseTags(MethodBase.GetCurrentMethod().DeclaringType);
        }

        #region Properties

        public MaximumOrderSizeViewModel Context => DataContext as MaximumOrderSizeViewModel;

        #endregion

        public MaximumOrderSize(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new MaximumOrderSizeViewModel(data.MaximumOrderSize);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var data = Helpers.GetData<BaseReceiverData>(terminal);
            // Example: with the switch on and 2.5 entered, 2.5 is stored; with the switch off, 0
            // is stored whatever the box holds.
            data.MaximumOrderSize = Context.SwitcherProperty.IsOnChecked ? (float)Context.NumericValue : 0;
            // Fails validation when the switch is on but the stored size is 0, since that value
            // would read back as disabled.
            return !(Context.SwitcherProperty.IsOnChecked && data.MaximumOrderSize == 0);
        }
    }

    public class MaximumOrderSizeViewModel : BaseViewModel
    {
        private SettingSwitcherViewModel _switcherProperty;

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        private double _numericValue;

        public double NumericValue
        {
            get => _numericValue;
            set => Set(ref _numericValue, value);
        }

        /// <summary>
        /// Receives the stored size; a value of 0 or less leaves the switch off while the number is
        /// still shown.
        /// </summary>
        public MaximumOrderSizeViewModel(double value)
        {
            NumericValue = value;
            SwitcherProperty = new SettingSwitcherViewModel(value > 0, null);
        }
    }
}
