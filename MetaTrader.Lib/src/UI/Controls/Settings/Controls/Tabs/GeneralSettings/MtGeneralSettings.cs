/*
 * Builds a MetaTrader terminal's general settings tab. It reuses the shared tab's title and icon,
 * merges the tab type's search tags with the view model's, and binds a MetaTrader view model built
 * over the terminal.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using MetaTrader.Lib.UI.Controls.Terminal;
using Shared = WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings.GeneralSettings;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings
{
    /// <summary>
    /// The general tab of a MetaTrader terminal: the shared tab's title and icon, with the MetaTrader
    /// view model.
    /// </summary>
    public class MtGeneralSettings : BaseTab, ILocalizationNode
    {
        public static LocalizationItem TabButtonText => Shared.Title;

        public static ImageSource TabButtonIcon => Shared.TabButtonIcon;

        public static List<SearchItem> GetTags(Types types)
        {
            // Starts from the tags for the tab type, then appends those the view model gives for
            // the tab and expert type.
            var tags = GetTags(types.Tab);
            tags.AddRange(MtGeneralSettingsViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public MtGeneralSettingsViewModel Context => DataContext as MtGeneralSettingsViewModel;

        public MtGeneralSettings(TerminalViewModel terminal)
        {
            // Only a MetaTrader terminal passes this cast; the title follows because Context is
            // DataContext read through an as cast.
            DataContext = new MtGeneralSettingsViewModel((MtTerminalViewModel)terminal);
            Context.TitleProperty = Shared.Title;
        }
    }
}
