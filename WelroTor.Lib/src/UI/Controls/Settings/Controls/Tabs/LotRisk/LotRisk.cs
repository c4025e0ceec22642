/*
 * The lot and risk tab: its static members give TabButton the text, icon and search tags, and its
 * instance hosts a LotRiskViewModel built for the terminal.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk
{
    /// <summary>
    /// The settings tab with the lot size and risk settings.
    /// </summary>
    public class LotRisk : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = new("Lot & Risk", "Title");

        public static LocalizationItem TabButtonText => Title;

        /// <summary>
        /// TabButton reads TabButtonText and TabButtonIcon by name through reflection; renaming
        /// either leaves the button without text or icon.
        /// </summary>
        public static ImageSource TabButtonIcon { get; } = GetIcon("IconSettingsLotRisk");

        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);
            // Adds the view model's tags for this tab and expert type to the tab's own tags.
            tags.AddRange(LotRiskViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        public LotRiskViewModel Context => DataContext as LotRiskViewModel;

        public LotRisk(TerminalViewModel terminal)
        {
            DataContext = new LotRiskViewModel(terminal);
            // Context reads DataContext, so the title is set only after the view model is
            // assigned.
            Context.TitleProperty = Title;
        }
    }
}
