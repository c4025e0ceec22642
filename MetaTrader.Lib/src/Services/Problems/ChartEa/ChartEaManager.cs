/*
 * Built in steps: the constructor sets the timer and identity, the With methods store the
 * settings, and Build creates the ChartsWorker for the terminal path and platform. Build must run
 * before the first check or fix, because both use _chartsWorker. The check asks the worker whether
 * the role's expert is on some chart. The fix adds it to a new chart, saves, and checks again, so
 * it returns the resulting status.
 */
using System.Timers;
using Common.Constants;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.EA;
using MetaTrader.Lib.Services.Charts;

namespace MetaTrader.Lib.Services.Problems.ChartEa
{
    /// <summary>
    /// Checks that the copier EA is attached to a chart of the terminal's last profile; the fix
    /// puts it on a new chart.
    /// </summary>
    public sealed class ChartEaManager : ProblemManager, ILocalizationNode
    {
        public static LocalizationItem ErrorMessage = new LocalizationItem("Expert Advisor is not installed on a chart", "ErrorMessage");
        public static LocalizationItem Label = new LocalizationItem("Expert Advisor on Chart", "Label");

        public static LocalizationItem Info = new LocalizationItem(
            "This option checks that SourceEA/ReceiverEA is attached to a chart of the trading terminal, because copying works only while the EA runs on a chart.\n\n" +
            "To fix the issue, the program opens a new chart with the EA.\n\n" +
            "A terminal restart is required.",
            "Info"
        );

        private ChartsWorker _chartsWorker;
        private string _dll;
        private string _expert;
        private EaType _expertType;

        /// <summary>
        /// Seconds are converted to milliseconds, so 10 gives 10000; null takes the default step
        /// for ChartEa.
        /// </summary>
        public ChartEaManager(string mtPath, TradingPlatform platform, bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.ChartEa]
        )
        {
            Type = ProblemManagerType.ChartEa;
            Message = ErrorMessage;
            Name = Label;
            MtPath = mtPath;
            Platform = platform;
            ShouldRestart = true;
        }

        public ChartEaManager WithDll(string dll)
        {
            _dll = dll;
            return this;
        }

        public ChartEaManager WithExpert(string expert)
        {
            _expert = expert;
            return this;
        }

        public ChartEaManager WithExpertType(EaType type)
        {
            _expertType = type;
            return this;
        }

        /// <summary>
        /// Uses MtPath and Platform, which the constructor has already set.
        /// </summary>
        public ChartEaManager Build()
        {
            _chartsWorker = new ChartsWorker(MtPath, Platform);
            return this;
        }

        /// <summary>
        /// Re-assigns Name and Message from the static items, as the constructor does.
        /// </summary>
        public override void ChangeLanguage()
        {
            Name = Label;
            Message = ErrorMessage;
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            // GetExpert builds a new entry on each call, so each check uses the current
            // _expertType.
            ChangeStatus(_chartsWorker.IsExpertOnTheSomeChart(GetExpert()) ? StatusType.Ok : StatusType.Error);
        }

        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                // The chart is saved before the check runs again, and that check's result becomes
                // the return value.
                _chartsWorker.SetupExpertOnTheNewChart(GetExpert());
                _chartsWorker.Save();
                CheckProblem(null, null);
                return Status == StatusType.Ok;
            });
        }

        /// <summary>
        /// The chart entry of this role's EA, flagged as a new terminal chart expects (as the
        /// installer writes it).
        /// </summary>
        private Expert GetExpert()
        {
            // Only EaType.MtSource gives SourceEa; every other type, including the default, gives
            // ReceiverEa.
            Expert expert = _expertType == EaType.MtSource ? new SourceEa() : new ReceiverEa();
            expert.Flags = "343";
            return expert;
        }
    }
}
