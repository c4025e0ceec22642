/*
 * Wraps the common general-settings tab for a cTrader terminal by reusing its title, icon and
 * search tags, with a CtGeneralSettingsViewModel as the DataContext that takes the terminal as a
 * plain TerminalViewModel.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using CommonTab = WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings.GeneralSettings;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.GeneralSettings
{
    /// <summary>
    /// The general settings tab of a cTrader terminal: the common tab with the cTrader settings
    /// (CtGeneralSettingsViewModel).
    /// </summary>
    public class CtGeneralSettings : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = CommonTab.Title;

        public static LocalizationItem TabButtonText => Title;

        public static ImageSource TabButtonIcon => CommonTab.TabButtonIcon;

        public static List<SearchItem> GetTags(Types types)
        {
            // The common tags for the tab, with the cTrader view model's tags appended.
            var tags = GetTags(types.Tab);
            tags.AddRange(CtGeneralSettingsViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        /// <summary>
        /// Is null if DataContext is not a CtGeneralSettingsViewModel.
        /// </summary>
        public CtGeneralSettingsViewModel Context => DataContext as CtGeneralSettingsViewModel;

        public CtGeneralSettings(TerminalViewModel terminal)
        {
            // Unlike the other cTrader tabs, this one does not cast the terminal, so any
            // TerminalViewModel is accepted.
            DataContext = new CtGeneralSettingsViewModel(terminal);
            Context.TitleProperty = Title;
        }
    }
}
