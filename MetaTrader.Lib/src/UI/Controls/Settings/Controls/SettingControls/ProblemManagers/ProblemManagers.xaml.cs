/*
 * Lists the terminal's problem managers, except the broker-name, basket-symbol and symbol-name
 * checks, and saves each one's on/off, autofix and timer choices into expert data as delimited
 * strings. The constructor requires a problem manager and builds the view model from expert data
 * and the filtered managers. Save walks ManagerCollection three times: once for disabled types,
 * once for autofix types and once for custom timers.
 */
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers
{
    #region using

    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Controls;
    using Common.Dependency.Data;
    using Common.Dependency.MtProblems;
    using Common.Dependency.Terminal;
    using Common.Localization;
    using Common.Primitives.Enums;
    using MetaTrader.Lib.Services.Problems.AutoTradingDllEnabled;
    using MetaTrader.Lib.Services.Problems.ChartEa;
    using MetaTrader.Lib.Services.Problems.EaVersion;
    using MetaTrader.Lib.Services.Problems.MultipleEa;
    using MetaTrader.Lib.Services.Problems.Settings;
    using MetaTrader.Lib.Services.Problems.TerminalLaunched;
    using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
    using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers.Contexts;
    using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers.Controls.ProblemManagerPanel;
    using WelroTor.Lib.UI.Controls.Settings.Models;
    using MetaTrader.Lib.UI.Controls.Terminal;

    #endregion

    public partial class ProblemManagers : ILocalizationNode, ISettingControl
    {
        public static LocalizationItem AutoFixCheckboxText = new LocalizationItem("Autofix", "AutoFixCheckboxText");
        public static LocalizationItem TimerTitle = new LocalizationItem("Interval seconds:", "TimerTitle");
        public static LocalizationItem AllSwitcherLabel = new LocalizationItem("Enable/Disable all options", "AllSwitcherLabel");
        public static List<SearchItem> GetTags(RoleType c = RoleType.None) => Helpers.ParseTags(
            MethodBase.GetCurrentMethod()?.DeclaringType, typeof(ProblemsSwitcherViewModel),
            typeof(AutoTradingDllEnabledManager), typeof(ChartEaManager), typeof(EaVersionManager),
            typeof(MultipleEaManager), typeof(TerminalLaunchedManager), typeof(SettingsManager));

        public ProblemManagersViewModel Context => this.DataContext as ProblemManagersViewModel;

        public ProblemManagers(MtTerminalViewModel terminal) {

            // Throws before InitializeComponent, so a terminal without a problem manager never
            // gets this panel.
            if(terminal.ProblemManager == null)
                throw new System.NotSupportedException("ProblemManager == null");

            this.InitializeComponent();

            // Where is deferred, so the filter is applied each time the sequence is enumerated.
            var problemManagers = terminal.ProblemManager.ProblemManagers.Where(pm =>
                pm.Type != ProblemManagerType.CheckBrokerName &&
                pm.Type != ProblemManagerType.CheckBasketSymbol &&
                pm.Type != ProblemManagerType.CheckSymbolName);

            this.DataContext = new ProblemManagersViewModel(terminal.ExpertData, problemManagers);
        }

        public bool Save(ITerminalViewModel terminal) {
            var expertData = terminal.ExpertData;

            // Every manager switched off is written as its type followed by ";".
            expertData.ProblemTypesDisabled = this.SerializeTypeProblemManager(
                this.Context.ManagerCollection.Where(m => m.Context.OnOffContext.IsOffChecked).Select(m => m.Context.Type));

            // Autofix counts only when the manager is on and its box is ticked. ToList lets the
            // same result feed both the string and the AutoFixProblems flag.
            var autoFixList = this.Context.ManagerCollection.Where(m =>
                    m.Context.OnOffContext.IsOnChecked && m.Context.AutoFixContext.IsCheckedProperty)
                .Select(m => m.Context.Type).ToList();

            expertData.ProblemTypesAutoFix = this.SerializeTypeProblemManager(autoFixList);
            expertData.AutoFixProblems = autoFixList.Any();
            // A timer is saved only for managers that are on and whose value differs from the
            // default step. The cast applies before the multiplication, so 30 s gives 30000 for
            // the comparison, and 1.5 s gives 1000, not 1500.
            expertData.ProblemTypesCustomTimer = this.SerializeCustomTimer(this.Context.ManagerCollection
                .Where(m => m.Context.OnOffContext.IsOnChecked &&
                            (int) m.Context.TimerValue * 1000 != Common.Constants.Const.GetDefaultTimerStep[m.Context.Type])
                .Select(m => (m.Context.Type, m.Context.TimerValue)));

            return true;
        }

        /// <summary>
        /// Seeded with null, so an empty input returns null rather than an empty string; types A
        /// and B give "A;B;".
        /// </summary>
        private string SerializeTypeProblemManager(IEnumerable<ProblemManagerType> data) =>
            data.Aggregate((string) null, (str, item) => $"{str}{item};");

        /// <summary>
        /// Produces "Type:value;" for each pair. The double is formatted with the current culture,
        /// so 2.5 may be written as "2,5" in some locales.
        /// </summary>
        private string SerializeCustomTimer(IEnumerable<(ProblemManagerType type, double value)> data) =>
            data.Aggregate((string) null, (str, item) => $"{str}{item.type}:{item.value};");
    }
}
