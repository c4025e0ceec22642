/*
 * Settings control for order-count filters. It builds its view model from the receiver data, and
 * Save writes the checkbox and numeric state back by index. The buy and sell flags and their
 * counts are stored independently. The total and per-symbol limits are stored as 0 when their box
 * is unchecked. Save always returns true.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using MoreLinq;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilterNumOrders
{
    public partial class FilterNumOrders : UserControl, ILocalizationNode, ISettingControl
    {
        #region Labels
        public static LocalizationItem Label = new LocalizationItem(@"Filter by a number of orders:", nameof(Label));
        #endregion

        #region Tags
        public static List<SearchItem> GetTags(RoleType a = RoleType.Receiver) {
            return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType, typeof(FilterNumOrdersViewModel));
        }
        #endregion

        /// <summary>
        /// Null when DataContext is not a FilterNumOrdersViewModel.
        /// </summary>
        public FilterNumOrdersViewModel Context => DataContext as FilterNumOrdersViewModel;

        public FilterNumOrders(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new FilterNumOrdersViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var data = Helpers.GetData<BaseReceiverData>(terminal);

            // Filter by a number of orders
            data.IgnoreNewOrderBuy = Context.CheckboxContext[0].IsCheckedProperty;
            // The cast truncates toward zero, so 4.7 is stored as 4. The count is written even if
            // the buy box is unchecked.
            data.IgnoreNewOrderBuyCount = (int)Context.NumericValues[0];
            data.IgnoreNewOrderSell = Context.CheckboxContext[1].IsCheckedProperty;
            data.IgnoreNewOrderSellCount = (int)Context.NumericValues[1];
            // 0 means no limit, which matches how the view model reads these fields back as
            // checked only when greater than 0.
            data.MaxNumberOfOrders = Context.CheckboxContext[2].IsCheckedProperty ? (int)Context.NumericValues[2] : 0;
            data.MaxNumberOfOrdersPerSymbol = Context.CheckboxContext[3].IsCheckedProperty ? (int)Context.NumericValues[3] : 0;

            return true;
        }
    }
}
