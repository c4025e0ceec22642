/*
 * Receiver filtering orders tab for cTrader. It reuses the base filtering orders view model and
 * inserts the cTrader filtering rules control, and GetTags builds the matching search tags.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Primitives.Enums;
using CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtFilteringRules;
using CTrader.Lib.v2.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.FilteringOrders
{
    public class CtFilteringOrdersViewModel : WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders.FilteringOrdersViewModel
    {
        public CtFilteringOrdersViewModel(CtTerminalViewModel terminal) : base(terminal)
        {

        }

        protected override void InitReceiver()
        {
            base.InitReceiver();

            // base.InitReceiver must run first, so that these inserts land at positions 2 and 3
            // relative to the items the base added. A null entry follows the filtering rules
            // control at position 3.
            InsertItem(2, new CtFilteringRules(Terminal.ExpertData as WelroTor.Lib.Data.Expert.Receiver.BaseReceiverData));
            InsertItem(3, null);
        }

        #region Static
        public static List<WelroTor.Lib.UI.Controls.Settings.Models.SearchItem> GetTags(Type rootType, RoleType type)
        {
            var currentMethod = MethodBase.GetCurrentMethod();
            Type method;
            // MethodBase.GetCurrentMethod can return null. In that case method is null, and both
            // the base-type lookup and ParseTags receive null for it.
            if (currentMethod != null)
            {
                method = currentMethod.DeclaringType;
            }
            else
            {
                method = null;
            }
            // Tags start from the base class, looked up with the root type and the role as
            // arguments. Tags parsed from the root type and from this class are then added.
            List<WelroTor.Lib.UI.Controls.Settings.Models.SearchItem> items = WelroTor.Lib.UI.Controls.Settings.Models.Helpers.GetTagsByType(method?.BaseType, new object[]
            {
                rootType,
                type,
            });
            items.AddRange(WelroTor.Lib.UI.Controls.Settings.Models.Helpers.ParseTags(new Type[]
            {
                rootType,
                method
            }));
            // Only the Receiver role adds the CtFilteringRules tags; every other role adds an
            // empty set of ranges.
            var ranges = type == RoleType.Receiver
                ? new[] { CtFilteringRules.GetTags() }
                : Array.Empty<List<WelroTor.Lib.UI.Controls.Settings.Models.SearchItem>>();
            WelroTor.Lib.UI.Controls.Settings.Models.Helpers.AddRanges(items, ranges);
            return items;
        }
        #endregion
    }
}
