/*
 * Tests chart-profile handling on temporary terminal folders built by MtFixture. ChartsWorker
 * reads the .chr files of a terminal's last profile and recognizes the expert block. It can also
 * write charts back, delete them and add new ones. For MT4, the profile is named by
 * lastprofile.ini under profiles. For MT5, it comes from ProfileLast in config/common.ini, and the
 * files are UTF-16. MtUtils.InstallExpertMT5 puts an expert onto a chart in that MT5 profile and
 * reports whether it changed anything.
 */
using System;
using System.IO;
using System.Text;
using Common.Primitives.Enums;
using MetaTrader.Lib;
using MetaTrader.Lib.Services.Charts;
using WelroTor.Lib.Data.EA;
using Xunit;

namespace WelroTor.Tests.MetaTrader
{
    public class ChartsTests
    {
        /// <summary>
        /// A chart with nested window, indicator and object blocks, plus an expert block with flags
        /// and inputs. The "&amp;" and "&lt;" in values check that saving writes them back as plain
        /// text.
        /// </summary>
        internal const string Mt4Chart =
            "<chart>\r\nid=130000000000000001\r\nsymbol=USDJPY\r\nperiod=60\r\n<window>\r\nheight=100\r\n<indicator>\r\nname=main\r\n" +
            "<object>\r\ntype=1\r\nname=line&1\r\n</object>\r\n</indicator>\r\n</window>\r\n<expert>\r\nname=SourceEA\r\nflags=343\r\n" +
            "window_num=0\r\n<inputs>\r\nInfo=copier\r\nNote=a<b&c\r\n</inputs>\r\n</expert>\r\n</chart>\r\n";

        [Fact]
        public void Mt4ProfileChartsAreReadWrittenBackAddedAndRemoved()
        {
            // A portable MT4 terminal, so profiles lives in the install folder. lastprofile.ini
            // names the "Work" profile.
            var (mtPath, _) = MtFixture.Terminal(mt5: false, roaming: false);
            MtFixture.Write(Path.Combine(mtPath, "profiles", "lastprofile.ini"), "Work\r\n");
            var chartPath = MtFixture.Write(Path.Combine(mtPath, "profiles", "Work", "chart01.chr"), Mt4Chart);

            var worker = new ChartsWorker(mtPath, TradingPlatform.Mt4Terminal);
            var chart = Assert.Single(worker.Charts);
            Assert.Equal("USDJPY", chart.Symbol);
            Assert.Equal("60", chart.Parameters["period"]);
            // The expert block named SourceEA is read as a SourceEa, and Info comes from its
            // inputs section.
            Assert.IsType<SourceEa>(chart.Expert);
            Assert.Equal("copier", chart.Expert.Info);
            // Presence is checked by expert type, so a new SourceEa matches the chart and a
            // ReceiverEa does not.
            Assert.True(worker.IsExpertOnTheSomeChart(new SourceEa()));
            Assert.True(worker.IsExpertOnTheChartWithSymbol(new SourceEa(), new[] { "USDJPY" }));
            Assert.False(worker.IsExpertOnTheSomeChart(new ReceiverEa()));

            // Written back and read again, the chart keeps its keys, blocks and expert.
            worker.Save(chart);
            var again = Assert.Single(new ChartsWorker(mtPath, TradingPlatform.Mt4Terminal).Charts);
            Assert.Equal("USDJPY", again.Symbol);
            Assert.Equal("130000000000000001", again.Parameters["id"]);
            Assert.Single(Assert.Single(Assert.Single(again.Windows).Indicators).Objects);
            Assert.Equal("343", again.Expert.Flags);
            Assert.Equal("copier", again.Expert.Info);
            // The saved file still holds "&" and "<" as they were, with no escaping.
            Assert.Contains("name=line&1", File.ReadAllText(chartPath));
            Assert.Contains("Note=a<b&c", File.ReadAllText(chartPath));

            // RemoveChart deletes the chart's file. The chart added next is saved as chart02.chr
            // even though chart01.chr is gone.
            Assert.True(worker.RemoveChart(Assert.Single(worker.Charts)));
            Assert.False(File.Exists(chartPath));
            worker.SetupExpertOnTheNewChart(new ReceiverEa { Flags = "343" }, "GBPUSD");
            worker.Save();
            Assert.True(File.Exists(Path.Combine(mtPath, "profiles", "Work", "chart02.chr")));
            Assert.True(worker.IsExpertOnTheChartWithSymbol(new ReceiverEa(), new[] { "GBPUSD" }));
        }

        [Fact]
        public void Mt5ChartsComeFromTheLastProfileOfCommonIniAndTheExpertIsPutOnAChart()
        {
            // An MT5 terminal with a roaming data folder. The UTF-16 common.ini names "Trade", so
            // charts are read from MQL5/Profiles/Charts/Trade.
            var (mtPath, dataFolder) = MtFixture.Terminal(mt5: true, roaming: true);
            MtFixture.Write(Path.Combine(dataFolder, "config", "common.ini"), "[Charts]\r\nProfileLast=Trade\r\n", Encoding.Unicode);
            var charts = Path.Combine(dataFolder, "MQL5", "Profiles", "Charts", "Trade");
            MtFixture.Write(Path.Combine(charts, "chart01.chr"), "<chart>\r\nsymbol=EURUSD\r\n<window>\r\nheight=100\r\n</window>\r\n</chart>\r\n", Encoding.Unicode);

            var worker = new ChartsWorker(mtPath, TradingPlatform.Mt5Terminal);
            Assert.Equal("EURUSD", Assert.Single(worker.Charts).Symbol);
            Assert.False(worker.IsExpertOnTheSomeChart(new ReceiverEa()));

            // The first chart lacking the expert gets it; a chart that has it is left alone.
            Assert.True(MtUtils.InstallExpertMT5(dataFolder, "ReceiverEA", "EURUSD"));
            var chart = Assert.Single(MtUtils.GetAllCharts(charts));
            Assert.Equal("ReceiverEA", chart.Expert.Name);
            // The expert block written by the install carries expertmode=5.
            Assert.Equal("5", chart.Expert.Parameters["expertmode"]);
            Assert.True(worker.IsExpertOnTheChartWithSymbol(new ReceiverEa(), new[] { "EURUSD" }));
            // A second install for the same expert and symbol returns false, because the chart
            // already has the expert.
            Assert.False(MtUtils.InstallExpertMT5(dataFolder, "ReceiverEA", "EURUSD"));

            // Another symbol replaces the chart's symbol line and keeps its one expert block.
            Assert.True(MtUtils.InstallExpertMT5(dataFolder, "ReceiverEA", "GBPUSD"));
            var text = File.ReadAllText(Path.Combine(charts, "chart01.chr"));
            // Splitting on each marker and subtracting one counts its occurrences. Exactly one
            // expert block and one symbol line remain after the symbol change.
            Assert.Equal((1, 1), (text.Split("<expert>").Length - 1, text.Split("symbol=").Length - 1));
            Assert.Equal("GBPUSD", Assert.Single(MtUtils.GetAllCharts(charts)).Symbol);

            // An empty profile gets a new chart carrying the expert.
            File.Delete(Path.Combine(charts, "chart01.chr"));
            // With the profile empty, the install creates a new chart. Its return value is not
            // checked here, only the result on disk.
            MtUtils.InstallExpertMT5(dataFolder, "SourceEA", "GBPUSD");
            Assert.True(worker.IsExpertOnTheChartWithSymbol(new SourceEa(), new[] { "GBPUSD" }));
        }
    }
}
