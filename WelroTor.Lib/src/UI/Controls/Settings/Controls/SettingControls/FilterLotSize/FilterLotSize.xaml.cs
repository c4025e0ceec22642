/*
 * Edits a receiver's lot-size filters: a minimum and maximum lot range, a maximum lot sum, and
 * whether pending orders count toward that sum. The constructor wraps the receiver data in a
 * FilterLotSizeViewModel, which becomes the DataContext. Save reads the view model's checkboxes
 * and numeric values back and writes them onto the receiver data taken from the terminal.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilterLotSize
{
    public partial class FilterLotSize : UserControl, ILocalizationNode, ISettingControl
    {
        #region Labels
        public static LocalizationItem Label = new LocalizationItem(@"Filter by the lot size:", nameof(Label));
        public class Numeric : LocalizationNode
        {
            public static LocalizationItem Label_0 = new LocalizationItem(@"Smaller than", nameof(Label_0));
            public static LocalizationItem Label_1 = new LocalizationItem(@"Bigger than", nameof(Label_1));
            public static LocalizationItem Title = new LocalizationItem(@"Lots:", nameof(Title));
        }
        #endregion

        #region Tags
        public static List<SearchItem> GetTags(RoleType a = RoleType.Receiver) {
            // Tags combine this control's localization items with the view model's, so search
            // finds the texts of both.
            return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType, typeof(FilterLotSizeViewModel));
        }
        #endregion

        /// <summary>
        /// Save relies on the constructor having set this view model as the DataContext; any other
        /// DataContext gives null here.
        /// </summary>
        public FilterLotSizeViewModel Context => DataContext as FilterLotSizeViewModel;

        public FilterLotSize(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new FilterLotSizeViewModel(data);
        }

        /// <summary>
        /// Indexes follow FilterLotSizeViewModel: values 0 min, 1 max, 2 lot sum; checkboxes 0 lot
        /// range, 1 lot sum, 2 include pending.
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            // Writes go to the data obtained from the terminal at save time.
            BaseReceiverData data = Helpers.GetData<BaseReceiverData>(terminal);

            // Filter by a lot size
            bool isLotSizeOn = Context.CheckboxContext[0].IsCheckedProperty;
            // One checkbox governs both bounds; unchecked stores 0 for each, which reads back as
            // unchecked.
            data.MinLotSize = isLotSizeOn ? Convert.ToDecimal(Context.NumericValues[0]) : 0;
            data.MaxLotSize = isLotSizeOn ? Convert.ToDecimal(Context.NumericValues[1]) : 0;

            // When unchecked, the sum limit is stored as 0.
            bool isLotSumOn = Context.CheckboxContext[1].IsCheckedProperty;
            data.MaxLotSum = isLotSumOn ? Convert.ToDecimal(Context.NumericValues[2]) : 0;
            // Including pending orders counts only while the lot sum limit is on.
            data.ConsiderPendingInMaxLotSum = isLotSumOn && Context.CheckboxContext[2].IsCheckedProperty;

            // Values are stored as entered, and this method never reports failure.
            return true;
        }
    }
}
