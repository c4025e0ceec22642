/*
 * Extends the shared advanced-settings tab with MetaTrader-specific rows. GetTags builds the tab's
 * search tags from the base class, this class and each added control; the receiver-only controls
 * are added only for the Receiver role. InitSource and InitReceiver call the base first and then
 * insert controls, and some null entries, at fixed positions into the list the base built.
 */
using System.Collections.Generic;
using System.Reflection;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyOrdersFromObjects;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.ShowInfoLabels;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WriteAdvancedLogs;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.AdvancedSettings;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.OrdersClosedTimer;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.OrderSplitting;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.SelectSymbol;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.Slippage;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile;
using MetaTrader.Lib.UI.Controls.Terminal;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.AdvancedSettings
{
    public class MtAdvancedSettingsViewModel : AdvancedSettingsViewModel
    {
        public new static List<SearchItem> GetTags(System.Type rootType, RoleType type)
        {
            // Tags of the base tab are collected first, by passing the base type, so this method
            // extends them rather than replacing them.
            var tags = Helpers.GetTagsByType(MethodBase.GetCurrentMethod()?.DeclaringType?.BaseType, rootType, type);
            tags.AddRange(Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType));

            // The first array holds controls offered for every role. The second holds
            // receiver-only controls and is left empty for other roles.
            Helpers.AddRangesMore(tags,
                new List<SearchItem>[] { CopyOrdersFromObjects.GetTags(), ShowInfoLabels.GetTags(), WriteAdvancedLogs.GetTags(), WriteLogsToFile.GetTags() },
                type == RoleType.Receiver ? new List<SearchItem>[] { Slippage.GetTags(), OrdersClosedTimer.GetTags(), SelectSymbol.GetTags(), OrderSplitting.GetTags() } : new List<SearchItem>[] { });

            return tags;
        }

        public MtAdvancedSettingsViewModel(MtTerminalViewModel terminal) : base(terminal) { }

        protected override void InitSource()
        {
            base.InitSource();

            // Positions index into the list the base has just filled. The base call must come
            // first, and any change to the base layout moves these rows.
            InsertItem(6, null);

            // A running index keeps the rows contiguous whether or not the Mt5-only row is added.
            // On Mt5 the four controls take 7 to 10; on other platforms the three take 7 to 9.
            var i = 7;
            if (Terminal.ExpertData.TradingPlatform == TradingPlatform.Mt5Terminal)
                InsertItem(i++, new CopyOrdersFromObjects(Terminal.ExpertData as ExpertData));
            InsertItem(i++, new ShowInfoLabels(Terminal.ExpertData as ExpertData));
            InsertItem(i++, new WriteAdvancedLogs(Terminal.ExpertData as ExpertData));
            InsertItem(i++, new WriteLogsToFile(Terminal.ExpertData as ExpertData));
        }

        protected override void InitReceiver()
        {
            base.InitReceiver();

            // The indices are applied in ascending order, so if InsertItem shifts later items as
            // list insertion does, each index already counts the rows added before it. ExpertData
            // is cast with "as": to ReceiverData for receiver-only controls and to ExpertData for
            // shared ones. A type that does not match gives the control null.
            InsertItem(5, new Slippage(Terminal.ExpertData as ReceiverData));
            InsertItem(6, null);
            InsertItem(11, new OrdersClosedTimer(Terminal.ExpertData as ReceiverData));
            InsertItem(12, null);
            InsertItem(15, new SelectSymbol(Terminal.ExpertData as ReceiverData));
            InsertItem(16, new ShowInfoLabels(Terminal.ExpertData as ExpertData));
            InsertItem(18, new OrderSplitting(Terminal.ExpertData as ReceiverData));
            InsertItem(19, new WriteAdvancedLogs(Terminal.ExpertData as ExpertData));
            InsertItem(20, new WriteLogsToFile(Terminal.ExpertData as ExpertData));
        }
    }
}
