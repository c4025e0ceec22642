/*
 * Defines the comments tab, where the source role shows one comments setting control and the
 * receiver role another. GetTags collects the tab's own tags plus those of the control for the
 * given role. The two Init overrides build the matching control lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentsCfgSrc;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentsConfig;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using Common.Primitives.Enums;
using System;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.Comments
{
    /// <inheritdoc />
    public class CommentsViewModel : BaseTabViewModel
    {
        /// <summary>
        /// Получить теги
        /// </summary>
        /// <param name="rootType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            // Reflection supplies this class as the tab type, which is combined with the root type
            // passed in.
            var result = Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType);

            #region Source tab

            // This tab has no shared section, so each role adds exactly one control's tags, and a
            // role other than Source or Receiver adds none.
            if (type == RoleType.Source)
            {
                Helpers.AddRangesMore(result, new[]
                {
                    CommentsCfgSrc.GetTags()
                });
            }

            #endregion

            #region Receiver tab

            else if (type == RoleType.Receiver)
            {
                Helpers.AddRangesMore(result, new[]
                {
                    CommentsConfig.GetTags()
                });
            }

            #endregion

            return result;
        }

        /// <inheritdoc />
        public CommentsViewModel(TerminalViewModel terminal) : base(terminal)
        {
        }

        /// <inheritdoc />
        protected override void InitSource()
        {
            // Title and Separator carry no setting, and the source comments control gets the
            // expert data viewed as source data.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>
            {
                new Title(),
                new Separator(),
                new CommentsCfgSrc(Terminal.ExpertData as BaseSourceData)
            };
        }

        /// <inheritdoc />
        protected override void InitReceiver()
        {
            // Mirrors the source layout with the receiver comments control, which gets the expert
            // data as receiver data.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>
            {
                new Title(),
                new Separator(),
                new CommentsConfig(Terminal.ExpertData as BaseReceiverData)
            };
        }
    }
}
