using Common.Localization;
using Common.Primitives.Enums;
using Common.Dependency.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.WarningPanel;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Helpers = WelroTor.Lib.UI.Controls.Settings.Models.Helpers;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyingOrdersByType
{
    /// <summary>
    /// Interaction logic for the setting control
    /// </summary>
    public partial class CopyingOrdersByType : UserControl, ILocalizationNode, ISettingControl
    {
        /// <summary>
        /// Setting label text
        /// </summary>
        public static LocalizationItem Label = new LocalizationItem(
            "Copy orders by type", 
            nameof(Label));
        
        /// <summary>
        /// Tags come from both the control and its view model, so the checkbox labels can be
        /// searched too.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType role = RoleType.Source) => 
            Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType, typeof(CopyingOrdersByTypeViewModel));

        /// <summary>
        /// Data context binding for label
        /// </summary>
        public CopyingOrdersByTypeViewModel Context => 
            DataContext as CopyingOrdersByTypeViewModel;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CopyingOrdersByType(WelroTor.Lib.Data.Expert.ExpertData data)
        {
            /* Initializes control from xaml */
            InitializeComponent();

            /* Create ViewModel */
            DataContext = new CopyingOrdersByTypeViewModel(data);
        }

        /// <summary>
        /// Save all the data from wpf form fields
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            var data = terminal.ExpertData;
            
            // The setting is stored as enabled only if the switch is on and at least one market
            // type is still copied.
            if (Context.SwitcherProperty.IsOnChecked)
            {
                /*
                 * Copying Orders by TYPE setting 
                 * can be applied only if at least 
                 * one control is enabled
                 */
                if (Context.CheckboxCollection.Any(x=>!x.IsCheckedProperty))
                {
                    // Indexes 0 to 3 follow the list order in CopyingOrdersByTypeViewModel: BUY,
                    // SELL, Delete/Partial Close, Modify. Each value is inverted because a checked
                    // box means "Do not copy".
                    data.CopyingOrderByType = true;
                    data.CopyBuy = !Context.CheckboxCollection[0].IsCheckedProperty;
                    data.CopySell = !Context.CheckboxCollection[1].IsCheckedProperty;
                    data.CopyDeleteOrders = !Context.CheckboxCollection[2].IsCheckedProperty;
                    data.CopyModifyOrders = !Context.CheckboxCollection[3].IsCheckedProperty;
                }
                else 
                {
                    // With every box checked nothing would be copied, so the setting is saved as
                    // off with all flags cleared, the same as when the switch is off.
                    data.CopyingOrderByType = false;
                    data.CopyDeleteOrders = data.CopyModifyOrders = data.CopySell = data.CopyBuy = false;
                }   
            }
            else
            {
                /* 
                 * Even if the setting was disabled
                 * all values for Copying Orders by TYPE
                 * must be available in the terminal
                 */
                data.CopyingOrderByType = false;
                data.CopyDeleteOrders = data.CopyModifyOrders = data.CopySell = data.CopyBuy = false;
            }

            return true;
        }
    }
}
