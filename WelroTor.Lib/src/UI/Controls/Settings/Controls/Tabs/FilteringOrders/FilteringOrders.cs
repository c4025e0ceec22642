/*
 * The order filters tab: its static members give TabButton the text, icon and search tags, and its
 * instance hosts a FilteringOrdersViewModel built for the terminal.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders
{
    /// <summary>
    /// The settings tab with the order filters.
    /// </summary>
    public class FilteringOrders : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("Filtering orders", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton reads TabButtonText and TabButtonIcon by name through reflection; renaming
        /// either leaves the button without its text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsFilter");

        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);
            // Adds the view model's tags for this tab and expert type to the tab's own tags.
            tags.AddRange(FilteringOrdersViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public FilteringOrdersViewModel Context => DataContext as FilteringOrdersViewModel;

        public FilteringOrders(TerminalViewModel terminal)
        {
            DataContext = new FilteringOrdersViewModel(terminal);
            // Context reads DataContext, so this must come after the view model is assigned or it
            // throws.
            Context.TitleProperty = Title;
        }
    }
}
