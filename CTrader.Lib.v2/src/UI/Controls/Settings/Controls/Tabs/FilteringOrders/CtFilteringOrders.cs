/*
 * Wraps the common filtering-orders tab for a cTrader terminal by reusing its title, icon and
 * search tags, and setting a cTrader view model as the DataContext; the constructor needs the
 * terminal to be a CtTerminalViewModel.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using CTrader.Lib.v2.UI.Controls.Terminal;
using CommonTab = WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders.FilteringOrders;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.FilteringOrders
{
    /// <summary>
    /// The filtering orders tab of a cTrader terminal: the common tab with the cTrader settings
    /// (CtFilteringOrdersViewModel).
    /// </summary>
    public class CtFilteringOrders : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = CommonTab.Title;

        public static LocalizationItem TabButtonText => Title;

        public static ImageSource TabButtonIcon => CommonTab.TabButtonIcon;

        public static List<SearchItem> GetTags(Types types)
        {
            // The common tags for the tab come first, and the cTrader view model's tags are
            // appended to that list.
            var tags = GetTags(types.Tab);
            tags.AddRange(CtFilteringOrdersViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        /// <summary>
        /// Is null if DataContext is not a CtFilteringOrdersViewModel.
        /// </summary>
        public CtFilteringOrdersViewModel Context => DataContext as CtFilteringOrdersViewModel;

        public CtFilteringOrders(TerminalViewModel terminal)
        {
            // The cast throws InvalidCastException for any other TerminalViewModel.
            DataContext = new CtFilteringOrdersViewModel((CtTerminalViewModel)terminal);
            // Context is read only after DataContext has been set, so it is not null here.
            Context.TitleProperty = Title;
        }
    }
}
