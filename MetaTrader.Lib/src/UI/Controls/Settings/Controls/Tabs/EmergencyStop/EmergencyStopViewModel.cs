/*
 * Builds the emergency-stop settings tab, where one master switch enables or disables the
 * stop-copying control and, for receivers, the close-all-orders control as well. GetTags gathers
 * the search tags for the tab's own types and then those of its child controls, adding the
 * close-all-orders tags only for the receiver role. InitSource and InitReceiver each create the
 * child controls first, wire the switch callback to them, start the switch from whether they are
 * in use, and then publish the ordered control list in SettingCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CloseAllOrders;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.StopCopying;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.UseEmergencyStop;
using MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.EmergencyStop;
using MetaTrader.Lib.UI.Controls.Terminal;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.EmergencyStop
{

    public class EmergencyStopViewModel : BaseTabViewModel
    {
        public static List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            var tags = Helpers.ParseTags(new[] { rootType, MethodBase.GetCurrentMethod()?.DeclaringType });

            // The groups are added in order. The first group is always added. The second holds the
            // close-all-orders tags for RoleType.Receiver and is empty for any other role, so a
            // source gets two control tag lists and a receiver gets three.
            Helpers.AddRangesMore(tags, new List<SearchItem>[][]
            {
                new[]
                {
                    UseEmergencyStop.GetTags(RoleType.None),
                    StopCopying.GetTags(RoleType.None)
                },
                type switch
                {
                    RoleType.Receiver => new[]
                    {
                        CloseAllOrders.GetTags(RoleType.None)
                    },
                    _ => Array.Empty<List<SearchItem>>(),
                }
            });

            return tags;
        }


        public EmergencyStopViewModel(TerminalViewModel terminal) : base(terminal)
        {
        }

        protected override void InitSource()
        {
            // detect change

            var stopCopying = new StopCopying(Terminal.ExpertData as WelroTor.Lib.Data.Expert.ExpertData);

            // stopCopying is created first because the switch callback captures it and the
            // initializer reads its IsUsed. Each value the switch reports enables or disables the
            // stop-copying control to match.
            var useEmergencyStop = new UseEmergencyStop(
                value =>
                {
                    stopCopying.Context.IsEnabledProperty = value;
                }
            )
            {
                // This nested initializer sets properties on the existing Context object rather
                // than replacing it, so the switch starts on when stop copying is already in use.
                Context =
                {
                    SwitcherProperty = { IsOnChecked = stopCopying.IsUsed },
                },
            };

            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>()
            {
                new Title(),
                new Separator(),
                useEmergencyStop,
                stopCopying,
            };
        }

        protected override void InitReceiver()
        {
            var stopCopying = new StopCopying(Terminal.ExpertData as WelroTor.Lib.Data.Expert.ExpertData);
            var closeAllOrders = new CloseAllOrders(Terminal.ExpertData as WelroTor.Lib.Data.Expert.Receiver.BaseReceiverData);

            // detect change

            var useEmergencyStop = new UseEmergencyStop(
                value =>
                {
                    stopCopying.Context.IsEnabledProperty = value;
                    closeAllOrders.Context.IsEnabledProperty = value;
                }
            )
            {
                // The switch starts on if either control is in use; for example, stop copying off
                // and close all orders on gives on.
                Context =
                {
                    SwitcherProperty = { IsOnChecked = stopCopying.IsUsed || closeAllOrders.IsUsed },
                },
            };

            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>()
            {
                new Title(),
                new Separator(),
                useEmergencyStop,
                stopCopying,
                new Separator(),
                closeAllOrders,
            };
        }

    }

}
