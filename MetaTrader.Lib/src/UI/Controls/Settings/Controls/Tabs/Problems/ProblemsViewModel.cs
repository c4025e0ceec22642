/*
 * Builds the problem-management tab content and its search tags. GetTags adds the problem-managers
 * tags for every role. InitSource and InitReceiver both set SettingCollection to the same title,
 * separator and problem-managers list.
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
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers;
using MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.Problems;
using MetaTrader.Lib.UI.Controls.Terminal;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.Problems
{

    public class ProblemsViewModel : BaseTabViewModel
    {
        public static List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            var tags = Helpers.ParseTags(new[] { rootType, MethodBase.GetCurrentMethod()?.DeclaringType });

            // The single group does not depend on the role, so source and receiver searches find
            // the same controls.
            Helpers.AddRangesMore(tags, new List<SearchItem>[][]
            {
                new[]
                {
                    ProblemManagers.GetTags(RoleType.None)
                }
            });

            return tags;
        }


        public ProblemsViewModel(TerminalViewModel terminal) : base(terminal)
        {
        }

        protected override void InitSource()
        {
            // The terminal is cast with as, so ProblemManagers receives null when the terminal is
            // not an MtTerminalViewModel.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>()
            {
                new Title(),
                new Separator(),
                new ProblemManagers(Terminal as MtTerminalViewModel),
            };
        }

        protected override void InitReceiver()
        {
            // This is the same layout as in InitSource, so a change to one has to be mirrored in
            // the other.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>()
            {
                new Title(),
                new Separator(),
                new ProblemManagers(Terminal as MtTerminalViewModel),
            };
        }

    }

}
