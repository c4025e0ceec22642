/*
 * Builds the event-sounds settings tab content and its search tags. GetTags joins the tags of the
 * tab's own types with the custom-sounds control tags, which are added only for the receiver role.
 * InitReceiver fills SettingCollection with a title, a separator and the custom-sounds control.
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
using WelroTor.Lib.Data.Expert.Receiver;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomSounds;
using MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.EventSounds;
using MetaTrader.Lib.UI.Controls.Terminal;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.EventSounds
{

    public class EventSoundsViewModel : BaseTabViewModel
    {
        public static List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            var tags = Helpers.ParseTags(new[] { rootType, MethodBase.GetCurrentMethod()?.DeclaringType });

            // For any role other than RoleType.Receiver the only group is empty, so the result
            // holds just the parsed type tags.
            Helpers.AddRangesMore(tags, new List<SearchItem>[][]
            {
                type switch
                {
                    RoleType.Receiver => new[]
                    {
                        CustomSounds.GetTags(RoleType.None)
                    },
                    _ => Array.Empty<List<SearchItem>>()
                }
            });

            return tags;
        }


        public EventSoundsViewModel(TerminalViewModel terminal) : base(terminal)
        {
        }

        protected override void InitReceiver()
        {
            // The expert data is cast with as, so CustomSounds receives null when the data is not
            // BaseReceiverData.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>()
            {
                new Title(),
                new Separator(),
                new CustomSounds(Terminal.ExpertData as BaseReceiverData),
            };
        }

    }

}
