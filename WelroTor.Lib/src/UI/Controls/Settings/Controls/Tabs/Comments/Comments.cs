/*
 * The order comments tab: its static members give TabButton the text, icon and search tags, and
 * its instance hosts a CommentsViewModel built for the terminal.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.Comments
{
    /// <summary>
    /// The settings tab with the order comment settings.
    /// </summary>
    public class Comments : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("Comments", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton finds TabButtonText and TabButtonIcon by name through reflection; renaming
        /// either leaves the button without text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsComments");

        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);
            // Adds the view model's tags for this tab and expert type to the tab's own list.
            tags.AddRange(CommentsViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public CommentsViewModel Context => DataContext as CommentsViewModel;

        public Comments(TerminalViewModel terminal)
        {
            DataContext = new CommentsViewModel(terminal);
            // Context is DataContext cast, so the title can only be set after the view model is
            // assigned.
            Context.TitleProperty = Title;
        }
    }
}
