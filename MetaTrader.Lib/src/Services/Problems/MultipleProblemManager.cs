using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Common.Dependency.Data;
using Common.Dependency.MtProblems;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.Services.Problems
{
    /// <summary>
    /// Runs the checks of one terminal together. Its own timer gathers their states: a wrong
    /// terminal path gives SettingsProblem, any other problem gives Problem, and the message is
    /// the first current problem's message.
    /// </summary>
    public abstract class MultipleProblemManager : ProblemManager, IMultipleProblemManager
    {
        protected MultipleProblemManager(IExpertData expertData, int timerStep) : base(true, timerStep)
        {
            ExpertData = expertData;
            MtPath = expertData.MtPath;
            Platform = expertData.TradingPlatform;
            ProblemManagers = new List<IProblemManager>();
            CurrentProblems = new List<IProblemManager>();
        }

        protected IExpertData ExpertData { get; }

        protected string DllFile => ExpertData.GetDllFile();

        protected string ExpertFile => ExpertData.GetExpertFile();

        /// <summary>
        /// The terminal's program; a folder without one gives the path the platform's program would
        /// have, so the checks are built and the terminal-path check reports it.
        /// </summary>
        protected string TerminalExeFile => WelroTor.Lib.Extensions.TryFunc(() => MtUtils.GetTerminalExe(MtPath), "Terminal program")
            ?? Path.Combine(MtPath, Platform == TradingPlatform.Mt5Terminal ? "terminal64.exe" : "terminal.exe");

        /// <summary>
        /// Finds a terminal's Guid by its role and task-folder hash; handed to the settings check.
        /// </summary>
        protected Func<RoleType, string, Guid> GetGuidTerminal { get; set; }

        public List<IProblemManager> ProblemManagers { get; }

        public List<IProblemManager> CurrentProblems { get; private set; }

        protected abstract void InitProblemManagers();

        /// <summary>
        /// Creates the checks and turns on auto-fix for the types listed in ProblemTypesAutoFix.
        /// </summary>
        protected void Initialize()
        {
            InitProblemManagers();
            var autoFix = MtUtils.ParseProblemTypes(ExpertData.ProblemTypesAutoFix);
            ProblemManagers.ForEach(m => m.IsAutoFix = autoFix.Contains(m.Type));
        }

        public void Add(IProblemManager problemManager)
        {
            ProblemManagers.Add(problemManager);
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            var problems = ProblemManagers
                .Where(m => m.IsEnabled && m.Status != StatusType.Ok && m.Status != StatusType.Unknown).ToList();
            CurrentProblems = problems;
            Message = problems.FirstOrDefault()?.Message;
            // Their fixes run as one, with one restart of the terminal when any of them needs it.
            ShouldRestart = problems.Any(p => p.ShouldRestart);

            if (problems.Any(p => p.Status == StatusType.TerminalPathError))
                ChangeStatus(StatusType.SettingsProblem);
            else if (problems.Count > 0)
                ChangeStatus(StatusType.Problem);
            else if (ProblemManagers.Any(m => m.Status == StatusType.Ok))
                ChangeStatus(StatusType.Ok);
        }

        public override void ChangeLanguage()
        {
            ProblemManagers.ForEach(m => m.ChangeLanguage());
            Message = CurrentProblems.FirstOrDefault()?.Message;
        }

        /// <summary>
        /// Fixes the current problems one after another; true only when every fix succeeded.
        /// </summary>
        protected override async Task<bool> FixAsync(CancellationToken ct = default)
        {
            var result = true;
            foreach (var problem in CurrentProblems)
            {
                if (ct.IsCancellationRequested) return false;
                result &= await problem.FixProblemAsync(ct);
            }

            return result;
        }

        public override void StartCheckingByTime()
        {
            ProblemManagers.ForEach(m => m.StartCheckingByTime());
            base.StartCheckingByTime();
        }

        public override void StopCheckingByTime()
        {
            base.StopCheckingByTime();
            ProblemManagers.ForEach(m => m.StopCheckingByTime());
        }

        public override void Dispose()
        {
            base.Dispose();
            ProblemManagers.ForEach(m => m.Dispose());
        }
    }
}
