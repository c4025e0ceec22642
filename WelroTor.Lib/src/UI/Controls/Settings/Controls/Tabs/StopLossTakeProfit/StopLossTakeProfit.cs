/*
 * The stop loss and take profit tab, listed by SettingsWindow only in ReceiverTabs: its static
 * members give TabButton the text, icon and search tags, and its instance hosts a
 * StopLossTakeProfitViewModel.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.StopLossTakeProfit
{
    /// <summary>
    /// The settings tab with the SL/TP settings (receivers only).
    /// </summary>
    public class StopLossTakeProfit : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("Stop Loss / Take Profit", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton reads TabButtonText and TabButtonIcon by name through reflection; renaming
        /// either leaves the button without its text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsSlTp");

        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);
            // Adds the view model's tags for this tab and expert type to the tab's own tags.
            tags.AddRange(StopLossTakeProfitViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public StopLossTakeProfitViewModel Context => DataContext as StopLossTakeProfitViewModel;

        public StopLossTakeProfit(TerminalViewModel terminal)
        {
            DataContext = new StopLossTakeProfitViewModel(terminal);
            // Context reads DataContext, so the title is set only after the view model is
            // assigned.
            Context.TitleProperty = Title;
        }
    }
}
