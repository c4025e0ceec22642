/*
 * Hosts the filtering-rules view, builds its FilteringRulesViewModel from the receiver data, and
 * writes the checkbox and numeric values back in Save. The first checkbox and number drive the
 * maximum price difference in pips; the second pair drives order expiration in minutes. Save
 * writes every field before it validates, so a false result still leaves the new values in the
 * receiver data.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Windows.Modal;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.FilteringRules
{
    public partial class FilteringRules : UserControl, ISettingControl
    {
        public static List<SearchItem> GetTags(RoleType type = RoleType.None) =>
            Helpers.ParseTags(typeof(FilteringRules), typeof(FilteringRulesViewModel));

        public FilteringRulesViewModel Context => this.DataContext as FilteringRulesViewModel;

        public FilteringRules(ReceiverData data)
        {
            this.InitializeComponent();

            this.DataContext = new FilteringRulesViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            ReceiverData data = Helpers.GetData<ReceiverData>(terminal);

            data.IsEnableMaxDiffPrice = Context.CheckboxContext[0].IsCheckedProperty;
            // Stored inverted: a checked second box sets IsEnableIgnoreTimeOrders to false, which
            // then lets ExpirationMinutes take the entered value.
            data.IsEnableIgnoreTimeOrders = !Context.CheckboxContext[1].IsCheckedProperty;

            // Example: a checked first box with 5 entered stores 5; an unchecked one stores 0.
            data.PriceDifferencePips = data.IsEnableMaxDiffPrice ? (int) Context.NumericValues[0] : 0;
            // Pip sizes are stored as text whatever the checkboxes say.
            data.ValuePipsSize = Context.PipSizeList.Stringify();
            data.ExpirationMinutes = !data.IsEnableIgnoreTimeOrders ? (int) Context.NumericValues[1] : 0;

            // Rejects an enabled rule whose value is zero after the int cast; for example, a
            // checked second box with 0 minutes returns false.
            if (Context.CheckboxContext[0].IsCheckedProperty && (int) Context.NumericValues[0] == 0
                || Context.CheckboxContext[1].IsCheckedProperty && (int) Context.NumericValues[1] == 0)
                return false;

            return true;
        }

        public class Numeric : LocalizationNode
        {
            public class Max : LocalizationNode
            {
                public static LocalizationItem Title = new LocalizationItem("Pips:", nameof(Title));
            }

            public class Ignore : LocalizationNode
            {
                public static LocalizationItem Title = new LocalizationItem("Minutes:", nameof(Title));
            }
        }

        public static LocalizationItem Label = new LocalizationItem("Filtering rules", nameof(Label));
        public static LocalizationItem ButtonText = new LocalizationItem("Pips size", nameof(ButtonText));
    }
}
