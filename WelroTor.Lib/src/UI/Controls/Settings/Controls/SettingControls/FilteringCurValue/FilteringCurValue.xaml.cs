/*
 * Settings control for copying only trades that are in profit or only trades that are in loss,
 * each with a minimum pip value. Save first clears both modes, then turns on at most one, based on
 * the selected radio item. A mode is turned on only when its pip value is positive.
 */
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilteringCurValue
{
    public partial class FilteringCurValue : UserControl, ISettingControl
    {
        #region Labels
        public static LocalizationItem Label = new LocalizationItem(@"Filter by current profit/loss value", nameof(Label));
        public static LocalizationItem NumericLabel = new LocalizationItem(@"Pips:", nameof(NumericLabel));
        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Button_0 = new LocalizationItem(@"Copy only orders that are in Profit", nameof(Button_0));
            public static LocalizationItem Button_1 = new LocalizationItem(@"Copy only orders that are in Loss", nameof(Button_1));
        }
        #endregion

        #region Tags
        public static List<SearchItem> GetTags(RoleType a = RoleType.Receiver) {
            return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);
        }
        #endregion

        public FilteringCurValueViewModel Context => DataContext as FilteringCurValueViewModel;

        public FilteringCurValue(BaseSourceData data)
        {
            InitializeComponent();
            DataContext = new FilteringCurValueViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            BaseSourceData data = Helpers.GetData<BaseSourceData>(terminal);

            // Clearing both modes first means that switching from one mode to the other never
            // leaves the old flag set.
            data.CopyOnlyProfitableTrades =  data.CopyOnlyLosingTrades = false;
            data.MinimumProfitPips =  data.MinimumLosingPips = 0;

            switch (Context.SelectedItemProperty) {
                case FilteringCurValueTypes.Profit:
                    // A pip value of 0 or less leaves the profit filter off even when Profit is
                    // selected. The value is truncated, so 5.9 is stored as 5.
                    if (Context.NumericValues[0] > 0) {
                        data.CopyOnlyProfitableTrades = true;
                        data.MinimumProfitPips = (int)Context.NumericValues[0];
                    }
                    break;
                case FilteringCurValueTypes.Loss:
                    // The loss mode reads its pip value from index 1, not index 0.
                    if (Context.NumericValues[1] > 0) {
                        data.CopyOnlyLosingTrades = true;
                        data.MinimumLosingPips = (int)Context.NumericValues[1];
                    }
                    break;
                // Any other selection keeps both filters off with 0 pips.
                default:
                    break;
            }

            return true;
        }
    }
}
