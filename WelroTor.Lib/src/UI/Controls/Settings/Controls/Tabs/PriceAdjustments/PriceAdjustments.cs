/*
 * The price adjustments tab, which SettingsWindow lists only in ReceiverTabs: its static members
 * give TabButton the text, icon and search tags, and its instance hosts a
 * PriceAdjustmentsViewModel.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.PriceAdjustments
{
    /// <summary>
    /// The settings tab with the price adjustments (receivers only).
    /// </summary>
    public class PriceAdjustments : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("Price adjustments", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton reads TabButtonText and TabButtonIcon by name through reflection; renaming
        /// either leaves the button without text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsPrice");

        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);
            // Adds the view model's tags for this tab and expert type to the tab's own tags.
            tags.AddRange(PriceAdjustmentsViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public PriceAdjustmentsViewModel Context => DataContext as PriceAdjustmentsViewModel;

        public PriceAdjustments(TerminalViewModel terminal)
        {
            DataContext = new PriceAdjustmentsViewModel(terminal);
            // Context reads DataContext, so the title is set only after the view model is
            // assigned.
            Context.TitleProperty = Title;
        }
    }
}
