/*
 * Extends the shared filtering-orders tab for MetaTrader receivers by adding a filtering-rules
 * control to the layout that the base view model builds. GetTags hides the base version: it starts
 * from the base type's tags, adds tags parsed from this type and the root type, and then adds the
 * filtering-rules tags for receivers only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders;
using WelroTor.Lib.UI.Controls.Settings.Models;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.FilteringRules;
using MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders;
using MetaTrader.Lib.UI.Controls.Terminal;
using Common.Localization;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders
{

    public class MtFilteringOrdersViewModel : global::WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders.FilteringOrdersViewModel
    {
        public static new List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            var tags = Helpers.GetTagsByType(MethodBase.GetCurrentMethod()?.DeclaringType?.BaseType, rootType, type);
            tags.AddRange(Helpers.ParseTags(new[] { rootType, MethodBase.GetCurrentMethod()?.DeclaringType }));

            Helpers.AddRanges(tags, type switch
            {
                RoleType.Receiver => new[]
                {
                    FilteringRules.GetTags(RoleType.None)
                },
                _ => Array.Empty<List<SearchItem>>()
            });

            return tags;
        }


        public MtFilteringOrdersViewModel(MtTerminalViewModel terminal) : base(terminal)
        {
        }

        protected override void InitReceiver()
        {
            // The base layout is built first so that the inserts below are placed relative to it.
            // FilteringRules goes at index 2, and a null entry goes at index 3.
            base.InitReceiver();

            // The expert data is cast with as, so FilteringRules receives null when the data is
            // not MetaTrader ReceiverData.
            InsertItem(2, new FilteringRules((Terminal.ExpertData as WelroTor.Lib.Data.Expert.MetaTrader.Receiver.ReceiverData)));
            InsertItem(3, null);
        }

    }

}
