/*
 * Shows the pending-order copy options and writes them into the terminal's expert data when saved.
 * The constructor wraps the given ExpertData in a view model that becomes the DataContext. Save
 * reads that view model's switcher and its checkbox collection, where a checked box turns the
 * matching flag off. Boxes 0 to 3 map to buy stop, buy limit, sell stop and sell limit, and boxes
 * 4 and 5 map to pending buy and sell execution.
 */
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyPendingOrders
{
    using Common.Dependency.Data;
    using Common.Dependency.Terminal;
    using Common.Localization;
    using Data.Expert;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Reflection;

    /// <summary>
    /// Interaction logic for CopyPendingOrders.xaml
    /// </summary>
    public partial class CopyPendingOrders : UserControl, ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Copy pending orders", nameof(Label));

        public static List<SearchItem> GetTags(Common.Primitives.Enums.RoleType a = default)
        {
            return Helpers.ParseTags(new[] { MethodBase.GetCurrentMethod()?.DeclaringType, typeof(CopyPendingOrdersViewModel) });
        }

        public CopyPendingOrdersViewModel Context => DataContext as CopyPendingOrdersViewModel;

        public CopyPendingOrders(ExpertData data)
        {
            InitializeComponent();
            DataContext = new CopyPendingOrdersViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var expertData = terminal.ExpertData;
            // The two execution flags are written before the switcher is checked, so they are
            // saved even when copying is switched off.
            expertData.ProcessPendingBuyExecution = !Context.CheckboxCollection[4].IsCheckedProperty;
            expertData.ProcessPendingSellExecution = !Context.CheckboxCollection[5].IsCheckedProperty;

            if (Context.SwitcherProperty.IsOnChecked)
            {
                // Any() also looks at boxes 4 and 5. With the switcher on, boxes 0 to 3 checked
                // and box 4 unchecked, CopyPendingOrders becomes true while all four order-type
                // flags are false.
                if (Context.CheckboxCollection.Any(x => x.IsCheckedProperty == false))
                {
                    expertData.CopyPendingOrders = true;
                    expertData.CopyBuyStop = !Context.CheckboxCollection[0].IsCheckedProperty;
                    expertData.CopyBuyLimit = !Context.CheckboxCollection[1].IsCheckedProperty;
                    expertData.CopySellStop = !Context.CheckboxCollection[2].IsCheckedProperty;
                    expertData.CopySellLimit = !Context.CheckboxCollection[3].IsCheckedProperty;
                    return true;
                }
            }

            // Runs when the switcher is off or every box is checked. It turns the master flag and
            // all four order-type flags off. Save returns true on every path.
            expertData.CopyPendingOrders = false;
            expertData.CopyBuyStop = expertData.CopyBuyLimit = expertData.CopySellStop = expertData.CopySellLimit = false;
            return true;
        }
    }
}
