/*
 * Converts a receiver's SL/TP handling between four radio options and the flags and pip counts of
 * its BaseReceiverData. AdjustSltpViewModel reads the data once, when it is constructed, and Save
 * writes the chosen option back into the terminal's data. GetTags passes this control's type to
 * Helpers.ParseTags and ignores its role argument.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AdjustSltp
{
    /// <summary>
    /// How a receiver treats the Source's SL/TP: copy them (None), ignore them, place them at the
    /// Source's distance from the current price (AddPipsToSLTP), or set fixed SL/TP in pips.
    /// </summary>
    public partial class AdjustSltp : UserControl, ISettingControl, ILocalizationNode
    {
        public static LocalizationItem Label = new("Stop Loss / Take Profit:", nameof(Label));
        public static LocalizationItem StopLoss = new("SL pips:", nameof(StopLoss));
        public static LocalizationItem TakeProfit = new("TP pips:", nameof(TakeProfit));

        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Copy = new("Copy SL/TP from the Source", nameof(Copy));
            public static LocalizationItem Ignore = new("Do not copy SL/TP", nameof(Ignore));
            public static LocalizationItem Place = new("Place SL/TP at the Source's distance from the current price", nameof(Place));
            public static LocalizationItem Set = new("Set fixed SL/TP", nameof(Set));
        }

        public static List<SearchItem> GetTags(RoleType a = RoleType.None) => Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);

        public AdjustSltpViewModel Context => DataContext as AdjustSltpViewModel;

        public AdjustSltp(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new AdjustSltpViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var d = Helpers.GetData<BaseReceiverData>(terminal);
            var type = Context.SelectedItemProperty;
            // Ignore sets both the market and the pending ignore flags, and any other choice
            // clears both.
            d.Ignore_SL_TP_ForMarketOrders = d.IgnoreSlTpForPendingOrders = type == AdjustSltpTypes.Ignore;
            d.AddPipsToSLTP = type == AdjustSltpTypes.Place;
            // Pips are kept only for Set and truncated to int, so 12.7 becomes 12; other choices
            // write 0. A Set saved with both pips at 0 reads back as None, because the view model
            // picks Set only for pips above 0.
            d.StopLossPips = type == AdjustSltpTypes.Set ? (int)Context.NumericValues[0] : 0;
            d.TakeProfitPips = type == AdjustSltpTypes.Set ? (int)Context.NumericValues[1] : 0;
            return true;
        }
    }

    /// <summary>
    /// The SL/TP choice and the fixed SL/TP pips, read from the receiver's data.
    /// </summary>
    public class AdjustSltpViewModel : BaseViewModel
    {
        private AdjustSltpTypes _selectedItemProperty;

        public AdjustSltpViewModel(BaseReceiverData data)
        {
            // Starts from the stored pips whatever the choice, but Save reads them only for Set.
            NumericValues = new double[] { data.StopLossPips, data.TakeProfitPips };
            // The tests run in this order, so pips above 0 mean Set even when other flags are on.
            // For example, SL 0, TP 20 and AddPipsToSLTP true gives Set. Either ignore flag alone
            // is enough for Ignore.
            SelectedItemProperty = data.StopLossPips > 0 || data.TakeProfitPips > 0 ? AdjustSltpTypes.Set
                : data.AddPipsToSLTP ? AdjustSltpTypes.Place
                : data.Ignore_SL_TP_ForMarketOrders || data.IgnoreSlTpForPendingOrders ? AdjustSltpTypes.Ignore
                : AdjustSltpTypes.None;
        }

        /// <summary>
        /// Slot 0 is the SL and slot 1 the TP of the Set option.
        /// </summary>
        public double[] NumericValues { get; }

        public AdjustSltpTypes SelectedItemProperty
        {
            get => _selectedItemProperty;
            set => Set(ref _selectedItemProperty, value);
        }
    }
}
