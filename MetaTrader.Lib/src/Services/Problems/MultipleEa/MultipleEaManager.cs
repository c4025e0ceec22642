/*
 * Keeps the configured expert on a single chart and keeps its counterpart off every chart, reading
 * charts through a ChartsWorker over the terminal folder. WithTerminalExe and WithExpertName must
 * come before Build, because Build uses their values to derive MtPath, create the worker and
 * compose the message. CheckProblem or FixAsync called before Build has no worker. Both refresh
 * the chart list first, then either grade it or remove the extra charts. ShouldRestart is set to
 * true, as the Info text requires a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using Common.Constants;
using Common.Localization;
using Common.Primitives.Enums;
using MetaTrader.Lib.Data.ChartModels;
using MetaTrader.Lib.Services.Charts;

namespace MetaTrader.Lib.Services.Problems.MultipleEa
{
    /// <summary>
    /// Менеджер, который проверяет, что SourceEA/ReceiverEA используется только на одном
    /// открытом графике терминала
    /// </summary>
    public class MultipleEaManager : ProblemManager, ILocalizationNode
    {
        private ChartsWorker _chartsWorker;

        public static LocalizationItem ErrorMessage =
            new LocalizationItem("is installed on many charts, but should be installed only once", "ErrorMessage");

        public static LocalizationItem Label = new LocalizationItem("Multiple EAs on Charts Fixing", "Label");

        public static LocalizationItem Info = new LocalizationItem(
            "This option helps to prevent conflicts and ensure the accuracy of trading operations by ensuring that only one instance of SourceEA/ReceiverEA is running on the opened charts.\n\n" +
            "The WelroTor removes all charts with the same SourceEA/ReceiverEA except one to fix the issue.\n\n" +
            "A terminal restart is required.",
            "Info"
        );

        private readonly TradingPlatform _platform;
        private string _terminalFolder;
        private string _terminalExe;

        public MultipleEaManager(TradingPlatform tradingPlatform, bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.MultipleEa]
        )
        {
            Type = ProblemManagerType.MultipleEa;
            Name = Label;
            _platform = tradingPlatform;
            ShouldRestart = true;
        }

        private string _expertName;

        public MultipleEaManager WithTerminalExe(string exe)
        {
            _terminalExe = exe;
            return this;
        }

        public MultipleEaManager WithExpertName(string expertName)
        {
            _expertName = expertName;
            return this;
        }

        public MultipleEaManager Build()
        {
            MtPath = _terminalFolder = Path.GetDirectoryName(_terminalExe);
            _chartsWorker = new ChartsWorker(_terminalFolder, _platform);
            // Puts the expert name first, for example "SourceEA is installed on many charts, ...",
            // and ChangeLanguage rebuilds the message the same way.
            Message = _expertName + " " + ErrorMessage;
            return this;
        }

        public override void ChangeLanguage()
        {
            Name = Label;
            Message = $"{_expertName} {ErrorMessage}";
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            _chartsWorker.Refresh();

            // Counts the charts that carry the configured expert name: two or more is an error,
            // while zero or one passes this test.
            var same = _chartsWorker.Charts.Count(x => x.Expert != null && x.Expert.Name == _expertName) > 1;

            // Any chart that carries the counterpart expert is an error on its own, whatever the
            // count above.
            if (_chartsWorker.Charts.Any(x => x.Expert != null && x.Expert.Name == AnotherExpertName()))
            {
                ChangeStatus(StatusType.Error);
                return;
            }

            ChangeStatus(same ? StatusType.Error : StatusType.Ok);
        }

        private string AnotherExpertName()
        {
            // The names pair off: "SourceEA" yields "ReceiverEA", and any other name, "ReceiverEA"
            // included, yields "SourceEA".
            return _expertName != "SourceEA" ? "SourceEA" : "ReceiverEA";
        }

        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            _chartsWorker.Refresh();

            var toRemove = new System.Collections.Generic.List<Chart>();

            // шаблон для поиска главной копии EA, обозначающейся как chartDIGITS или chart
            var firstChartFinded = false;

            foreach (var chart in _chartsWorker.Charts.Where(chart => chart.Expert != null))
            {
                if (chart.Expert.Name == _expertName)
                {
                    // The first chart with the configured expert whose file name passes
                    // IsCorrectChartName is kept. Every later one, and any earlier one whose name
                    // fails the test, goes on the removal list.
                    if (firstChartFinded || !IsCorrectChartName(chart.Path))
                    {
                        toRemove.Add(chart);
                    }
                    else
                    {
                        firstChartFinded = true;
                    }
                }
                else if (chart.Expert.Name == AnotherExpertName())
                {
                    // Counterpart charts always go on the list, matching the error rule in
                    // CheckProblem.
                    toRemove.Add(chart);
                }
            }

            // The non-short-circuit & runs every removal even after one fails. The result is true
            // only if all removals succeed, and true when there is nothing to remove.
            return System.Threading.Tasks.Task.FromResult(toRemove.Aggregate(true, (current, chart) => _chartsWorker.RemoveChart(chart) & current));
        }

        private bool IsCorrectChartName(string chartPath)
        {
            // A blank path gives an empty name, which cannot match, so such a chart counts as
            // incorrect.
            var pathWithoutExtension = string.IsNullOrEmpty(chartPath.Trim()) ? string.Empty : Path.GetFileNameWithoutExtension(chartPath).Trim();
            const string pattern = @"chart(\d*)";

            // The match is unanchored and case-sensitive, and \d* may match no digits, so any name
            // containing "chart" passes: "chart", "chart03" and "mychart" pass, but "Chart1" does
            // not.
            return Regex.IsMatch(pathWithoutExtension, pattern);
        }
    }
}
