/*
 * Binds the close-all-orders settings panel to a view model built from receiver data, and on save
 * writes the panel's two close conditions back into the terminal's receiver data. Save reads the
 * view model's checkbox and numeric arrays by position: index 0 is the percent-of-balance
 * condition and index 1 is the certain-value condition. Those arrays must keep that order and
 * length for the data to be saved correctly.
 */
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CloseAllOrders
{
    #region using

    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Controls;
    using Common.Dependency.Terminal;
    using Common.Localization;
    using Common.Primitives.Enums;
    using WelroTor.Lib.Data.Expert.Receiver;
    using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
    using WelroTor.Lib.UI.Controls.Settings.Models;

    #endregion

    public partial class CloseAllOrders : ISettingControl
    {
        /// <summary>
        /// Records whether closing was enabled when the control was built; Save does not update it.
        /// </summary>
        public readonly bool IsUsed;

        public static LocalizationItem Label = new LocalizationItem("Close all orders if:", "Label");
        public static List<SearchItem> GetTags(RoleType c = RoleType.None) => Helpers.ParseTags(
            MethodBase.GetCurrentMethod()?.DeclaringType, typeof(CloseAllOrdersViewModel));

        public CloseAllOrdersViewModel Context => this.DataContext as CloseAllOrdersViewModel;

        public CloseAllOrders(BaseReceiverData data) {
            this.InitializeComponent();

            this.DataContext = new CloseAllOrdersViewModel(data);

            // Taken from the same data the view model was built from, so it reflects the stored
            // state, not later edits in the panel.
            this.IsUsed = data.IsEnableCloseAllOrders;
        }

        public bool Save(ITerminalViewModel terminal) {
            var data = terminal.GetData<BaseReceiverData>();

            // The master switch gates both conditions: when it is off, both flags are saved as
            // false and both values are reset.
            bool enabled = this.Context.IsEnabledProperty;

            // A condition is stored as enabled only when the master switch is on, its checkbox is
            // ticked and its number is nonzero; for example, ticked with 0 percent saves as
            // disabled with 0.
            data.IsEnablePercentClose = enabled &&
                                                   this.Context.CheckboxContext[0].IsCheckedProperty &&
                                                   this.Context.NumericValues[0] != 0;
            data.PercentToCloseOrders = data.IsEnablePercentClose
                ? (float) this.Context.NumericValues[0] : (float)0;

            data.IsEnableCertainValue = enabled &&
                                                     this.Context.CheckboxContext[1].IsCheckedProperty &&
                                                     this.Context.NumericValues[1] != 0;
            // Written with the invariant culture, so 12.5 is stored as "12.5" in any locale; the
            // view model parses it back with the same culture.
            data.ValueFromBalance = data.IsEnableCertainValue
                ? this.Context.NumericValues[1].ToString(CultureInfo.InvariantCulture) : "0";

            // Derived from the two flags, so it is true only if at least one condition passed the
            // checks above.
            data.IsEnableCloseAllOrders = data.IsEnablePercentClose || data.IsEnableCertainValue;

            return true;
        }
    }
}
