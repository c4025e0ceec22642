using System;
using System.Collections.Generic;
using System.Linq;
using CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.FilteringOrders;
using CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.GeneralSettings;
using CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.LotRisk;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk;

namespace CTrader.Lib.v2.UI.Windows.Settings
{
    /// <summary>
    /// The settings window's tabs of a cTrader terminal: the cTrader tabs in place of the common
    /// General settings, Lot &amp; Risk and Filtering orders tabs.
    /// </summary>
    public static class CtSettingsTabs
    {
        private static readonly Dictionary<Type, Type> CtTabs = new()
        {
            { typeof(GeneralSettings), typeof(CtGeneralSettings) },
            { typeof(LotRisk), typeof(CtLotRisk) },
            { typeof(FilteringOrders), typeof(CtFilteringOrders) }
        };

        public static List<Type> Get(List<Type> tabs) =>
            tabs.Select(t => CtTabs.TryGetValue(t, out var ctTab) ? ctTab : t).ToList();
    }
}
