/*
 * Assembles the set of problem checks run for a MetaTrader receiver expert. The constructor hands
 * the expert data to the base manager. InitHelpers stores a terminal-GUID lookup, and Build calls
 * Initialize; both return the same instance so they can be chained. InitProblemManagers reads the
 * expert's disabled-type and custom-timer settings, then registers eight managers. Each manager is
 * enabled unless its type is listed as disabled, and takes its timer from the custom-timer list.
 * The settings manager also receives the stored lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

namespace MetaTrader.Lib.Services.Problems
{
    public sealed class ReceiverProblemManager : MultipleProblemManager
    {
        public ReceiverProblemManager(IExpertData expert) : base(expert, 2000) { }

        /// <summary>
        /// The stored delegate is read only when InitProblemManagers constructs the
        /// SettingsManager. This must therefore run before that point, or the settings manager is
        /// given whatever GetGuidTerminal held earlier.
        /// </summary>
        public ReceiverProblemManager InitHelpers(Func<RoleType, string, Guid> getGuidTerminal)
        {
            GetGuidTerminal = getGuidTerminal;
            return this;
        }

        public ReceiverProblemManager Build()
        {
            Initialize();
            return this;
        }

        protected override void InitProblemManagers()
        {
            // Both lists are parsed once and shared by every registration below. A type in
            // disabledTypes is still added, but with isEnabled false.
            List<ProblemManagerType> disabledTypes = MtUtils.ParseProblemTypes(ExpertData.ProblemTypesDisabled);
            // TryGetCustomTimer looks up each type in this list and yields a nullable seconds
            // value per manager.
            List<(ProblemManagerType type, int? timerSeconds)> customTimerTypes = MtUtils.ParseProblemTypesCustomTimer(ExpertData.ProblemTypesCustomTimer);

            // The terminal path check is the only one given an external fixer, the FixMtPath
            // method below.
            Add(new TerminalPathManager(MtPath, Platform,
                    isEnabled: !disabledTypes.Contains(ProblemManagerType.TerminalPath),
                    seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.TerminalPath, customTimerTypes))
                .WithExternalFixer(FixMtPath));

            // ChartEa and MultipleEa are completed with their own Build call before being added.
            // The other managers are added directly after configuration.
            Add(new ChartEaManager(MtPath, Platform,
                    isEnabled: !disabledTypes.Contains(ProblemManagerType.ChartEa),
                    seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.ChartEa, customTimerTypes))
                .WithDll(DllFile).WithExpert(ExpertFile).WithExpertType(EaType.MtReceiver).Build());

            Add(new EaVersionManager(MtPath, Platform,
                    isEnabled: !disabledTypes.Contains(ProblemManagerType.EaVersion),
                    seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.EaVersion, customTimerTypes))
                .WithDll(DllFile).WithExpert(ExpertFile).WithExpertType(EaType.MtReceiver));

            Add(new TerminalLaunchedManager(MtPath,
                    isEnabled: !disabledTypes.Contains(ProblemManagerType.TerminalLaunched),
                    seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.TerminalLaunched, customTimerTypes))
                .WithTerminalExe(TerminalExeFile));

            // The duplicate-expert check matches by the literal expert name "ReceiverEA" and the
            // terminal executable.
            Add(new MultipleEaManager(Platform,
                    isEnabled: !disabledTypes.Contains(ProblemManagerType.MultipleEa),
                    seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.MultipleEa, customTimerTypes))
                .WithExpertName("ReceiverEA")
                .WithTerminalExe(TerminalExeFile)
                .Build());

            // Auto-trading and DLL state are checked against the experts ini file resolved through
            // Const.GetFile.
            Add(new AutoTradingDllEnabledManager(MtPath, Platform, EaType.MtReceiver,
                    isEnabled: !disabledTypes.Contains(ProblemManagerType.AutoTradingDllEnabled),
                    seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.AutoTradingDllEnabled, customTimerTypes))
                .WithExpertIni(Const.GetFile[ConstFile.Experts_INI]));

            Add(new CopyingOrdersManager(
                    isEnabled: !disabledTypes.Contains(ProblemManagerType.CopyingOrders),
                    seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.CopyingOrders, customTimerTypes))
                .WithExpertData(ExpertData));

            Add(new SettingsManager(expert: ExpertData,
                isEnabled: !disabledTypes.Contains(ProblemManagerType.Settings),
                seconds: MtUtils.TryGetCustomTimer(ProblemManagerType.Settings, customTimerTypes),
                getGuidTerminal: GetGuidTerminal));
        }

        private bool FixMtPath()
        {
            return false;
        }
    }
}
