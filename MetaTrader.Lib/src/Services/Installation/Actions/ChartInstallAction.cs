/*
 * Wraps a chart as an install step: performing it saves the chart to disk, optionally without its
 * expert, and the terminal must restart afterwards.
 */
using MetaTrader.Lib.Data.ChartModels;

namespace MetaTrader.Lib.Services.Installation.Actions
{
    public class ChartInstallAction : IInstallAction
    {
        public bool ShouldRestartTerminal => true;

        private readonly Chart _chart;
        private readonly bool _isRemoveExpert;

        public ChartInstallAction(Chart chart, bool isRemoveExpert = default)
        {
            _chart = chart;
            _isRemoveExpert = isRemoveExpert;
        }

        public void PerformAction()
        {
            _chart.SaveChartToDisk(_isRemoveExpert);
        }
    }
}
