/*
 * Assembles the set of problem checks for a source-side MetaTrader expert: terminal path, chart
 * EA, EA version, terminal launch, multiple EAs, auto-trading/DLL permission, order copying and
 * settings. Each check is enabled unless its type appears in the expert's disabled list, and takes
 * a custom timer from the expert's timer list where one is configured. The caller sets the
 * terminal-GUID lookup through InitHelpers and then calls Build, which runs the base Initialize.
 */
using Common.Constants;
using Common.Dependency.Data;
using Common.Primitives.Enums;
using MetaTrader.Lib.Services.Problems.AutoTradingDllEnabled;
using MetaTrader.Lib.Services.Problems.ChartEa;
using MetaTrader.Lib.Services.Problems.CopyingOrders;
using MetaTrader.Lib.Services.Problems.EaVersion;
using MetaTrader.Lib.Services.Problems.MultipleEa;
using MetaTrader.Lib.Services.Problems.Settings;
using MetaTrader.Lib.Services.Problems.TerminalLaunched;
using MetaTrader.Lib.Services.Problems.TerminalPath;
using System;

namespace MetaTrader.Lib.Services.Problems
{
    /// <summary>
    /// Problem manager for the source EA; 2000 is passed to the base constructor unchanged.
    /// </summary>
    public sealed class SourceProblemManager : MultipleProblemManager
    {
        public SourceProblemManager(IExpertData expert)
            : base(expert, 2000)
        {
        }
        /// <summary>
        /// Returns this so that it can be chained with Build; the delegate stored here is handed to
        /// SettingsManager when the managers are created.
        /// </summary>
        public SourceProblemManager InitHelpers(Func<RoleType, string, Guid> getGuidTerminal)
        {
            GetGuidTerminal = getGuidTerminal;
            return this;
        }
        public SourceProblemManager Build()
        {
            Initialize();
            return this;
        }
        protected override void InitProblemManagers()
        {
            // Both lists are parsed once from the expert data and shared by every manager added
            // below.
            var listProblemTypesDisabled = MtUtils.ParseProblemTypes(ExpertData.ProblemTypesDisabled);
            var listProblemTypesCustomTimer = MtUtils.ParseProblemTypesCustomTimer(ExpertData.ProblemTypesCustomTimer);
            // Each manager's enabled flag is the negation of its type's membership in the disabled
            // list, so an empty disabled list enables all of them.
            Add(new TerminalPathManager(MtPath, Platform, !listProblemTypesDisabled.Contains(ProblemManagerType.TerminalPath), MtUtils.TryGetCustomTimer(ProblemManagerType.TerminalPath, listProblemTypesCustomTimer))
                .WithExternalFixer(FixMtPath));
            // ChartEa and MultipleEa are finished with Build() before being added, while the other
            // managers are added as configured.
            Add(new ChartEaManager(MtPath, Platform, !listProblemTypesDisabled.Contains(ProblemManagerType.ChartEa), MtUtils.TryGetCustomTimer(ProblemManagerType.ChartEa, listProblemTypesCustomTimer))
                .WithDll(DllFile).WithExpert(ExpertFile).WithExpertType(EaType.MtSource).Build());
            Add(new EaVersionManager(MtPath, Platform, !listProblemTypesDisabled.Contains(ProblemManagerType.EaVersion), MtUtils.TryGetCustomTimer(ProblemManagerType.EaVersion, listProblemTypesCustomTimer))
                .WithDll(DllFile).WithExpert(ExpertFile).WithExpertType(EaType.MtSource));
            Add(new TerminalLaunchedManager(MtPath, !listProblemTypesDisabled.Contains(ProblemManagerType.TerminalLaunched), MtUtils.TryGetCustomTimer(ProblemManagerType.TerminalLaunched, listProblemTypesCustomTimer))
                .WithTerminalExe(TerminalExeFile));
            // The expert name checked for duplicates is fixed to "SourceEA".
            Add(new MultipleEaManager(Platform, !listProblemTypesDisabled.Contains(ProblemManagerType.MultipleEa), MtUtils.TryGetCustomTimer(ProblemManagerType.MultipleEa, listProblemTypesCustomTimer))
                .WithExpertName("SourceEA")
                .WithTerminalExe(TerminalExeFile)
                .Build());
            // The ini file comes from the source-side constant, matching EaType.MtSource.
            Add(new AutoTradingDllEnabledManager(MtPath, Platform, EaType.MtSource, !listProblemTypesDisabled.Contains(ProblemManagerType.AutoTradingDllEnabled), MtUtils.TryGetCustomTimer(ProblemManagerType.AutoTradingDllEnabled, listProblemTypesCustomTimer))
                .WithExpertIni(Const.GetFile[ConstFile.Experts_INI]));
            Add(new CopyingOrdersManager(!listProblemTypesDisabled.Contains(ProblemManagerType.CopyingOrders), MtUtils.TryGetCustomTimer(ProblemManagerType.CopyingOrders, listProblemTypesCustomTimer))
                .WithExpertData(ExpertData));
            // GetGuidTerminal is read at this point, so InitHelpers must have run before the
            // managers are created.
            Add(new SettingsManager(ExpertData, GetGuidTerminal, !listProblemTypesDisabled.Contains(ProblemManagerType.Settings), MtUtils.TryGetCustomTimer(ProblemManagerType.Settings, listProblemTypesCustomTimer)));
        }
        private bool FixMtPath()
        {
            return false;
        }
    }
}
