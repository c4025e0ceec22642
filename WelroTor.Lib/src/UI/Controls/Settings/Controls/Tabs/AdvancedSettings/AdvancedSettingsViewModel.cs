/*
 * Describes the advanced settings tab for both terminal roles. GetTags gathers the search tags for
 * the tab and its setting controls, adding the shared tags first and then those of the current
 * role. InitSource and InitReceiver each fill SettingCollection with the ordered controls for one
 * role. The tag lists match the controls placed in each collection, so a control added to one side
 * needs a matching entry on the other for search to find it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AdvancedSettingsInfo;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyAtSpecificTime;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MaximumOrderSize;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MaxTriesNumber;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.PrefixSuffix.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.PrefixSuffix.Source;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using Common.Primitives.Enums;
using System;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.AdvancedSettings
{
    /// <inheritdoc />
    public class AdvancedSettingsViewModel : BaseTabViewModel
    {
        /// <summary>
        /// Получить теги
        /// </summary>
        /// <param name="rootType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            // Starts from the tags of the root type and of this tab's own type, which reflection
            // supplies.
            var result = Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType);

            #region Both tab

            // These two controls appear on both the source and receiver tabs, so their tags are
            // added whatever the role.
            Helpers.AddRangesMore(result, new[]
            {
                AdvancedSettingsInfo.GetTags(),
                CopyAtSpecificTime.GetTags()
            });

            #endregion

            #region Source tab

            // For Source this adds one more tag list, giving three control lists in all, while
            // Receiver adds four, giving six. Any other role value gets only the shared ones.
            if (type == RoleType.Source)
            {
                Helpers.AddRangesMore(result, new[]
                {
                    PrefixSuffixSource.GetTags()
                });
            }

            #endregion

            #region Receiver tab

            else if (type == RoleType.Receiver)
            {
                Helpers.AddRangesMore(result, new[]
                {
                    MaxTriesNumber.GetTags(),
                    SymbolNameMapping.GetTags(),
                    PrefixSuffixReceiver.GetTags(),
                    MaximumOrderSize.GetTags()
                });
            }

            #endregion

            return result;
        }

        /// <inheritdoc />
        public AdvancedSettingsViewModel(TerminalViewModel terminal) : base(terminal)
        {
        }

        /// <inheritdoc />
        protected override void InitSource()
        {
            // Items display in list order. Each control receives the same expert data object cast
            // to the type it needs, and `as` yields null when the object is not of that type.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>
            {
                new Title(),

                new AdvancedSettingsInfo(),
                new Separator(),

                new CopyAtSpecificTime(Terminal.ExpertData as ExpertData),

                new Separator(),
                new PrefixSuffixSource(Terminal.ExpertData as BaseSourceData)
            };
        }

        /// <inheritdoc />
        protected override void InitReceiver()
        {
            // The receiver layout holds six setting controls, separated by Separator items,
            // matching the four receiver and two shared tag lists in GetTags.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>
            {
                new Title(),

                new AdvancedSettingsInfo(),
                new Separator(),

                new MaxTriesNumber(Terminal.ExpertData as BaseReceiverData),
                new Separator(),

                new SymbolNameMapping(Terminal.ExpertData as BaseReceiverData),
                new Separator(),

                new CopyAtSpecificTime(Terminal.ExpertData as ExpertData),
                new Separator(),

                new PrefixSuffixReceiver(Terminal.ExpertData as BaseReceiverData),
                new Separator(),

                new MaximumOrderSize(Terminal.ExpertData as BaseReceiverData)
            };
        }
    }
}
