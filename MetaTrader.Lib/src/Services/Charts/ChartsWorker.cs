/*
 * Keeps an in-memory list of chart files from the terminal's last profile folder and applies
 * changes to it. The list is loaded lazily on first access to Charts and reloaded by Refresh,
 * which the expert lookups call every time. New MT4 charts exist only in the list until Save
 * writes them out through ChartWriter. For MT5, placing an expert is handed to MtUtils and the
 * bulk Save does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Common.Constants;
using Common.Logger;
using Common.Primitives.Enums;

using WelroTor.Lib;
using WelroTor.Lib.Data.EA;

using MetaTrader.Lib.Data.ChartModels;

namespace MetaTrader.Lib.Services.Charts
{
    public class ChartsWorker
    {
        private readonly string _lastProfilePath;

        private readonly TradingPlatform _platform;

        private readonly string _mtFolder;

        /// <summary>
        /// Null means not yet loaded, and the Charts getter uses that to trigger the first read.
        /// </summary>
        private List<Chart> _charts;

        public List<Chart> Charts
        {
            get
            {
                if (_charts == null)
                {
                    Refresh();
                }

                return _charts;
            }

            set => _charts = value;
        }

        public ChartsWorker(string mtFolder, TradingPlatform tradingPlatform = TradingPlatform.Mt4Terminal)
        {
            _mtFolder = mtFolder;
            _platform = tradingPlatform;

            // The profile path is resolved once here, while the chart-creating methods resolve the
            // MT4 path again on each call.
            _lastProfilePath = MtUtils.GetLastProfilePath(_mtFolder, _platform);
        }

        public bool RemoveChart(Chart chart)
        {
            if (chart == null)
            {
                throw new Exception("Can't remove chart, because it is null");
            }

            // The file is deleted before the list entry is removed. The return value reports only
            // whether the in-memory list held the chart, judged by List.Remove's equality check.
            Extensions.TryAction(
                () =>
                {
                    if (File.Exists(chart.Path))
                    {
                        File.Delete(chart.Path);
                    }
                },
                "",
                "RemoveChart");

            return Charts.Remove(chart);
        }

        public void Refresh()
        {
            try
            {
                _charts = ReadCharts();
            }
            catch (Exception)
            {
                // Any failure, including an empty terminal folder, leaves an empty list, so
                // callers cannot tell a read error from a profile with no charts.
                _charts = new List<Chart>();
            }
        }

        private List<Chart> ReadCharts()
        {
            if (string.IsNullOrEmpty(_mtFolder))
            {
                throw new Exception("Can't found terminal folder");
            }

            return MtUtils.GetAllCharts(_lastProfilePath);
        }

        public void SetupExpertOnTheNewChart(Expert expert, string chartSymbol = null)
        {
            switch (_platform)
            {
                case TradingPlatform.Mt4Terminal:
                {
                    var chartName = MtUtils.GetNameForNewChart(MtUtils.GetLastProfilePath(_mtFolder, TradingPlatform.Mt4Terminal));
                    // An empty or blank name from MtUtils ends the call without adding a chart.
                    if (string.IsNullOrWhiteSpace(chartName))
                    {
                        return;
                    }

                    var chart = CreateNewChart(chartName, chartSymbol);

                    chart.Expert = expert;
                    // The chart is only added to the list; nothing reaches disk until Save.
                    Charts.Add(chart);
                    break;
                }
                case TradingPlatform.Mt5Terminal:
                    // For MT5 no Chart object is created or added to the list.
                    MtUtils.InstallExpertMT5(_mtFolder, expert.Name, chartSymbol);
                    break;
            }
        }

        private Chart CreateNewChart(string chartName, string symbol = null)
        {
            string fileName = chartName + ".chr";
            // The ".chr" suffix is added only when missing, checked case-insensitively: "chart05"
            // becomes "chart05.chr", while "chart05.CHR" is kept as is.
            if (chartName.EndsWith(".chr", StringComparison.CurrentCultureIgnoreCase))
            {
                fileName = chartName;
            }

            var chart = new Chart(Path.Combine(MtUtils.GetLastProfilePath(_mtFolder, TradingPlatform.Mt4Terminal), fileName))
            {
                // Without an explicit symbol, MtUtils supplies one from the terminal folder.
                Symbol = symbol ?? MtUtils.GetSymbolFromDefaultChartOrDataFolder(_mtFolder)
            };

            return chart;
        }

        private Chart GetChartByExpertName(string expertName)
        {
            // Reloading from disk replaces the list, so charts added but not yet saved are dropped
            // before the search.
            Refresh();
            // Only charts carrying an expert are compared, by exact case-sensitive name, and the
            // first match wins.
            return Charts?.Where(chart => chart.Expert != null).FirstOrDefault(chart => chart.Expert.Name == expertName);
        }

        public bool IsExpertOnTheSomeChart(Expert expert)
        {
            if (expert == null)
            {
                return false;
            }

            return GetChartByExpertName(expert.Name) != null;
        }

        public bool IsExpertOnTheChartWithSymbol(Expert expert, string[] symbols)
        {
            if (expert == null)
            {
                return false;
            }

            Chart chart = GetChartByExpertName(expert.Name);

            // The chart's symbol must equal one of the given strings exactly.
            return chart != null && symbols.Contains(chart.Symbol);
        }

        public void Save()
        {
            // MT5 charts are left untouched by the bulk save.
            if (_platform == TradingPlatform.Mt5Terminal)
            {
                return;
            }

            foreach (Chart chart in _charts)
            {
                // Each chart overwrites its own file in a separate TryAction call.
                Extensions.TryAction(
                    () =>
                    {
                        using (var chartWriter = new ChartWriter(chart.Path))
                        {
                            chartWriter.Write(chart);
                        }
                    },
                    "",
                    "Save");
            }
        }

        public void Save(Chart chart)
        {
            // Unlike the bulk Save, this overload does not check the platform.
            Extensions.TryAction(
                () =>
                {
                    using (var chartWriter = new ChartWriter(chart.Path))
                    {
                        chartWriter.Write(chart);
                    }
                },
                "",
                "Save");
        }
    }
}
