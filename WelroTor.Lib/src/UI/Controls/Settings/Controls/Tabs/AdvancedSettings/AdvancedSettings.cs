/*
 * The advanced settings tab: its static members give TabButton the text, icon and search tags, and
 * its instance hosts an AdvancedSettingsViewModel built for the terminal.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.AdvancedSettings
{
    /// <summary>
    /// The settings tab with the advanced settings.
    /// </summary>
    public class AdvancedSettings : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("Advanced settings", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton reads TabButtonText and TabButtonIcon by name through reflection, so renaming
        /// either leaves the button with no text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsAdvanced");

        public static List<SearchItem> GetTags(Types types)
        {
            // Starts from the tab's own tags, then adds the view model's tags for the tab and
            // expert types; the first list must accept AddRange.
            var tags = GetTags(types.Tab);
            tags.AddRange(AdvancedSettingsViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public AdvancedSettingsViewModel Context => DataContext as AdvancedSettingsViewModel;

        public AdvancedSettings(TerminalViewModel terminal)
        {
            DataContext = new AdvancedSettingsViewModel(terminal);
            // Must follow the DataContext assignment, since Context is read from DataContext and
            // would be null before it.
            Context.TitleProperty = Title;
        }
    }
}
