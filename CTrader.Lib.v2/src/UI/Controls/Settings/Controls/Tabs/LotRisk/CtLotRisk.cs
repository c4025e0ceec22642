/*
 * Wraps the common lot and risk tab for a cTrader terminal by reusing its title, icon and search
 * tags, and setting a CtLotRiskViewModel as the DataContext; the constructor needs a
 * CtTerminalViewModel.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using CTrader.Lib.v2.UI.Controls.Terminal;
using CommonTab = WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk.LotRisk;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.LotRisk
{
    /// <summary>
    /// The lot and risk tab of a cTrader terminal: the common tab with the cTrader settings
    /// (CtLotRiskViewModel).
    /// </summary>
    public class CtLotRisk : BaseTab, ILocalizationNode
    {
        public static LocalizationItem Title = CommonTab.Title;

        public static LocalizationItem TabButtonText => Title;

        public static ImageSource TabButtonIcon => CommonTab.TabButtonIcon;

        public static List<SearchItem> GetTags(Types types)
        {
            // The common tags for the tab, followed by the tags of the cTrader view model.
            var tags = GetTags(types.Tab);
            tags.AddRange(CtLotRiskViewModel.GetTags(types.Tab, types.Expert));
            return tags;
        }

        /// <summary>
        /// Is null if DataContext is not a CtLotRiskViewModel.
        /// </summary>
        public CtLotRiskViewModel Context => DataContext as CtLotRiskViewModel;

        public CtLotRisk(TerminalViewModel terminal)
        {
            // The cast throws InvalidCastException if the terminal is not a CtTerminalViewModel.
            DataContext = new CtLotRiskViewModel((CtTerminalViewModel)terminal);
            Context.TitleProperty = Title;
        }
    }
}
