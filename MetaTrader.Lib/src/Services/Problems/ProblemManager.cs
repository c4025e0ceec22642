using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Common.Dependency.MtProblems;
using Common.Primitives.Enums;
using Timer = System.Timers.Timer;

namespace MetaTrader.Lib.Services.Problems
{
    /// <summary>
    /// Base of one terminal check: a timer runs CheckProblem every TimerStep milliseconds while the
    /// check is enabled, and a found problem is fixed at once when IsAutoFix is set.
    /// </summary>
    public abstract class ProblemManager : IProblemManager
    {
        private readonly Timer _timer;

        protected ProblemManager(bool isEnabled, int timerStep)
        {
            IsEnabled = isEnabled;
            TimerStep = timerStep;
            _timer = new Timer(timerStep);
            _timer.Elapsed += OnTimerElapsed;
        }

        public int TimerStep { get; }

        public bool IsEnabled { get; set; }

        public bool IsAutoFix { get; set; }

        public bool Fixing { get; set; }

        public bool ShouldRestart { get; protected set; }

        public ProblemManagerType Type { get; set; }

        public StatusType Status { get; set; }

        public int Rank { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }

        public string MtPath { get; protected set; }

        public TradingPlatform Platform { get; protected set; }

        /// <summary>
        /// A fix supplied by the owner, run by the base FixAsync.
        /// </summary>
        public Func<bool> ExternalFixer { get; private set; }

        public event Action<StatusType> StatusChanged;

        public ProblemManager WithExternalFixer(Func<bool> fixer)
        {
            ExternalFixer = fixer;
            return this;
        }

        public abstract void CheckProblem(object sender, ElapsedEventArgs e);

        public abstract void ChangeLanguage();

        protected virtual Task<bool> FixAsync(CancellationToken ct = default)
        {
            return Task.FromResult(ExternalFixer?.Invoke() ?? false);
        }

        /// <summary>
        /// A fix that needs a restart (ShouldRestart) closes a running terminal first, as a running
        /// terminal writes its own charts back when it closes, and starts it again after the fix.
        /// </summary>
        public async Task<bool> FixProblemAsync(CancellationToken ct = default)
        {
            Fixing = true;
            var restart = ShouldRestart && WelroTor.Lib.Extensions.TryFunc(() => MtUtils.IsLaunched(MtPath), "Terminal restart check");
            try
            {
                if (restart)
                {
                    MtUtils.ShutDown(MtPath);
                    // Gives the terminal time to exit before its files are changed.
                    await Task.Delay(2000);
                }
                return await FixAsync(ct);
            }
            finally
            {
                if (restart)
                    MtUtils.StartTerminal(MtPath);
                Fixing = false;
            }
        }

        /// <summary>
        /// Raises StatusChanged only when the status differs from the last one.
        /// </summary>
        protected void ChangeStatus(StatusType status)
        {
            if (Status == status) return;
            Status = status;
            StatusChanged?.Invoke(status);
        }

        public virtual void StartCheckingByTime() => _timer.Start();

        public virtual void StopCheckingByTime() => _timer.Stop();

        /// <summary>
        /// A tick that comes while the last one still runs is skipped.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!IsEnabled || Fixing || !Monitor.TryEnter(_timer)) return;
            try
            {
                CheckProblem(sender, e);
                if (IsAutoFix && Status != StatusType.Ok && Status != StatusType.Unknown)
                    _ = FixProblemAsync();
            }
            finally
            {
                Monitor.Exit(_timer);
            }
        }

        public virtual void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
