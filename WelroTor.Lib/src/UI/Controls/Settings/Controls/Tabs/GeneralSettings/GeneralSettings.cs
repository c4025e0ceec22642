/*
 * The general settings tab: its static members give TabButton the text, icon and search tags, and
 * its instance hosts a GeneralSettingsViewModel built for the terminal. SettingsWindow lists it
 * first for both roles.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings
{
    /// <summary>
    /// The settings tab with the general settings of the terminal.
    /// </summary>
    public class GeneralSettings : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("General settings", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton reads TabButtonText and TabButtonIcon by name through reflection; renaming
        /// either leaves the button without its text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsGeneral");

        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);
            // Adds the view model's tags for this tab and expert type to the tab's own tags.
            tags.AddRange(GeneralSettingsViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public GeneralSettingsViewModel Context => DataContext as GeneralSettingsViewModel;

        public GeneralSettings(TerminalViewModel terminal)
        {
            DataContext = new GeneralSettingsViewModel(terminal);
            // Context reads DataContext, so the title is set only after the view model is
            // assigned.
            Context.TitleProperty = Title;
        }
    }
}
