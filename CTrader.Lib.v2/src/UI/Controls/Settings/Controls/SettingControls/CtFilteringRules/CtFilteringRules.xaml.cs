/*
 * Settings control for a receiver's filtering rule on opened orders. It builds its view model from
 * the receiver data, and Save writes the checkbox and the minutes back. The checkbox state is
 * stored inverted as IsEnableIgnoreTimeOrders, and the minutes apply only while the checkbox is
 * ticked.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtFilteringRules
{
    /// <summary>
    /// Interaction logic for CtFilteringRules.xaml
    /// </summary>
    public partial class CtFilteringRules : UserControl, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Filtering rules", "Label");
        public CtFilteringRulesViewModel Context => DataContext as CtFilteringRulesViewModel;

        public CtFilteringRules(BaseReceiverData data)
        {
            this.InitializeComponent();
            DataContext = new CtFilteringRulesViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var data = terminal.GetData<BaseReceiverData>();
            // A ticked checkbox stores IsEnableIgnoreTimeOrders as false.
            data.IsEnableIgnoreTimeOrders = !this.Context.CheckboxContext[0].IsCheckedProperty;
            // Example: ticked with 15 stores ExpirationMinutes 15, while unticked stores 0
            // whatever was typed. The double is truncated, so 2.9 becomes 2.
            data.ExpirationMinutes = data.IsEnableIgnoreTimeOrders ? 0 : (int)this.Context.NumericValues[0];

            // A ticked checkbox with minutes below 1 fails validation, but the data has already
            // been written by this point.
            if (this.Context.CheckboxContext[0].IsCheckedProperty
                && (int)this.Context.NumericValues[0] == 0)
            {
                return false;
            }

            return true;
        }

        #region Static

        public static List<WelroTor.Lib.UI.Controls.Settings.Models.SearchItem> GetTags(RoleType type = default)
        {
            var currentMethod = MethodBase.GetCurrentMethod();
            // The view model type is passed as well, so its Checkboxes localization goes to
            // ParseTags along with this control's own items.
            return WelroTor.Lib.UI.Controls.Settings.Models.Helpers.ParseTags(new Type[]
            {
                currentMethod?.DeclaringType,
                typeof(CtFilteringRulesViewModel)
            });
        }
        #endregion


        public class Numeric : LocalizationNode
        {
            public class Ignore : LocalizationNode
            {
                public static LocalizationItem Title = new LocalizationItem("Minutes:", "Title");
            }
        }
    }
}
