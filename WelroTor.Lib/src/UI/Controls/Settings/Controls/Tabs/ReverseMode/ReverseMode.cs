/*
 * The reverse mode tab, listed by SettingsWindow only in ReceiverTabs: its static members give
 * TabButton the text, icon and search tags, and its instance hosts a ReverseModeViewModel.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.ReverseMode
{
    /// <summary>
    /// The settings tab with the reverse mode (receivers only).
    /// </summary>
    public class ReverseMode : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("Reverse mode", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton reads TabButtonText and TabButtonIcon by name through reflection; renaming
        /// either leaves the button without text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsReverse");

        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);
            // Adds the view model's tags for this tab and expert type to the tab's own tags.
            tags.AddRange(ReverseModeViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public ReverseModeViewModel Context => DataContext as ReverseModeViewModel;

        public ReverseMode(TerminalViewModel terminal)
        {
            DataContext = new ReverseModeViewModel(terminal);
            // Context reads DataContext, so the title is set only after the view model is
            // assigned.
            Context.TitleProperty = Title;
        }
    }
}
