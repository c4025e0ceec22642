/*
 * Extends the shared lot-risk tab for MetaTrader receivers by adding a custom lot-size control to
 * the base layout. GetTags hides the base version: it takes the base type's tags, adds tags parsed
 * from this type and the root type, and then adds the custom lot-size tags for the receiver role
 * only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk;
using WelroTor.Lib.UI.Controls.Settings.Models;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomLotSize;
using MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk;
using MetaTrader.Lib.UI.Controls.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Terminal;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk
{

    public class MtLotRiskViewModel : global::WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk.LotRiskViewModel
    {
        public static new List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            var tags = Helpers.GetTagsByType(MethodBase.GetCurrentMethod()?.DeclaringType?.BaseType, rootType, type);
            tags.AddRange(Helpers.ParseTags(new[] { rootType, MethodBase.GetCurrentMethod()?.DeclaringType }));

            Helpers.AddRanges(tags, type switch
            {
                RoleType.Receiver => new[]
                {
                    CustomLotSize.GetTags(RoleType.None)
                },
                _ => Array.Empty<List<SearchItem>>()
            });

            return tags;
        }


        public MtLotRiskViewModel(MtTerminalViewModel terminal) : base(terminal)
        {
        }

        protected override void InitReceiver()
        {
            // The base receiver layout is built first. CustomLotSize then goes at index 2 with a
            // null entry at index 3. It receives null if the expert data is not MetaTrader
            // ReceiverData.
            base.InitReceiver();

            InsertItem(2, new CustomLotSize((Terminal.ExpertData as WelroTor.Lib.Data.Expert.MetaTrader.Receiver.ReceiverData)));
            InsertItem(3, null);
        }

    }

}
