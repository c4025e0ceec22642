using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Primitives.Enums;
using MetaTrader.Lib.Services.Charts;
using MetaTrader.Lib.Services.Installation;
using MetaTrader.Lib.Services.Installation.Actions.Config;
using MetaTrader.Lib.Services.Problems.Settings;
using WelroTor.Lib.Data;
using WelroTor.Lib.Data.EA;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using Xunit;

namespace WelroTor.Tests.MetaTrader
{
    public class InstallationTests
    {
        /// <summary>
        /// The shipped EA, DLL and service files, each holding its own name.
        /// </summary>
        private static void ShippedFiles()
        {
            foreach (var file in new[] { "SourceEA.ex4", "SourceEALib.dll", "ReceiverEA.ex5", "ReceiverEALib.dll", Path.Combine("64", "ReceiverEALib.dll"), "AllSymbols.ex5" })
                MtFixture.Write(Path.Combine(MtFixture.Temp, "AppFiles", file), file);
        }

        /// <summary>
        /// Runs the actions as PerformInstallActions does, but for the settings writers, whose
        /// PerformAction holds a WPF error dialog (SourceSettingsWrittenForTheEaAreReadBack runs those).
        /// </summary>
        private static void Install(MtInstaller installer)
        {
            installer.PrepareActionsForThisTerminal();
            Assert.NotEmpty(installer.InstallActions.OfType<ConfigExpertAction>());
            installer.InstallActions.Where(action => !(action is ConfigExpertAction)).ToList().ForEach(action => action.PerformAction());
        }

        /// <summary>
        /// Writes the settings file as UpdateSettings does, without the update flag file.
        /// </summary>
        private sealed class SourceWriter : ConfigSourceWriter
        {
            public SourceWriter(SourceData data) : base(data, null) { }

            public void Write(string file)
            {
                CreateSettingsFile(file);
                WriteData(file);
            }
        }

        [Fact]
        public void SourceSettingsWrittenForTheEaAreReadBack()
        {
            TestHost.Init();
            var source = new SourceData
            {
                MtPath = @"C:\Program Files\Broker MT4", TradingPlatform = TradingPlatform.Mt4Terminal, NameInScheme = "Source 1",
                CopyLong = false, LotMultiplier = 2.5, MinimumProfitPips = 12, CopyWeekDay = "Monday;",
                DrawdownResetTime = new DateTime(2026, 3, 5, 9, 30, 0), StopTradingOnDrawdownValue = 150.75m
            };
            source.Receivers.Add(new ReceiverInfo { Name = "Receiver 1", Path = @"C:\MT5", Type = ReceiverType.MtReceiver, ReceiverLotMultiplier = 1.5 });
            // A cTrader receiver as the schema keeps it: its path is its Guid, as the file holds it.
            var ctGuid = Guid.NewGuid();
            source.Receivers.Add(new ReceiverInfo { Name = "cTrader 1", Guid = ctGuid, Path = ctGuid.ToString(), Type = ReceiverType.CtReceiver });
            var file = Path.Combine(MtFixture.Temp, Guid.NewGuid() + ".xml");
            new SourceWriter(source).Write(file);

            var read = new ConfigExpertReader(null).ReadXmlSettings(file, EaType.MtSource);
            // The Guid is read back from the task folder, which this receiver has none of.
            source.Receivers[1].Guid = Guid.Empty;
            Assert.True(source.EqualsSettings(read));
            Assert.Equal(source.Guid, read.Guid);
            Assert.Equal(TestHost.Registry.SerialKey, read.SerialKey);
            Assert.Equal(TestHost.Registry.Key, read.MasterKey);
            Assert.Equal(source.TerminalHash, XDocument.Load(file).Root.Element("Hash").Value);
        }

        [Fact]
        public void SchemeIsAppliedToAnMt4SourceAndAnMt5Receiver()
        {
            TestHost.Init();
            ShippedFiles();

            // MT4 source with a roaming data folder: EA, DLL and a new chart with the EA.
            var (mtPath, dataFolder) = MtFixture.Terminal(mt5: false, roaming: true);
            Directory.CreateDirectory(Path.Combine(mtPath, "MQL4"));
            MtFixture.Write(Path.Combine(dataFolder, "profiles", "lastprofile.ini"), "default");
            Install(new MtInstaller(new SourceData { MtPath = mtPath, TradingPlatform = TradingPlatform.Mt4Terminal }));

            Assert.Equal("SourceEA.ex4", File.ReadAllText(Path.Combine(dataFolder, "MQL4", "Experts", "SourceEA.ex4")));
            Assert.Equal("SourceEALib.dll", File.ReadAllText(Path.Combine(dataFolder, "MQL4", "Libraries", "SourceEALib.dll")));
            Assert.True(new ChartsWorker(mtPath, TradingPlatform.Mt4Terminal).IsExpertOnTheSomeChart(new SourceEa()));

            // MT5 receiver in portable mode: EA, 64-bit DLL, service file and its entry, the EA on the chart.
            var (mt5Path, _) = MtFixture.Terminal(mt5: true, roaming: false);
            MtFixture.Write(Path.Combine(mt5Path, "config", "services.ini"), "<service>\r\nname=AllSymbols\r\npath=Services\\AllSymbols.ex5\r\nenabled=0\r\n</service>\r\n");
            MtFixture.Write(Path.Combine(mt5Path, "MQL5", "Profiles", "Charts", "Default", "chart01.chr"), "<chart>\r\nsymbol=EURUSD\r\n<window>\r\n</window>\r\n</chart>");
            Install(new MtInstaller(new ReceiverData { MtPath = mt5Path, TradingPlatform = TradingPlatform.Mt5Terminal }));

            Assert.Equal("ReceiverEA.ex5", File.ReadAllText(Path.Combine(mt5Path, "MQL5", "Experts", "ReceiverEA.ex5")));
            Assert.Equal(Path.Combine("64", "ReceiverEALib.dll"), File.ReadAllText(Path.Combine(mt5Path, "MQL5", "Libraries", "ReceiverEALib.dll")));
            Assert.True(File.Exists(Path.Combine(mt5Path, "MQL5", "Services", "AllSymbols.ex5")));
            Assert.Contains("enabled=1", File.ReadAllLines(Path.Combine(mt5Path, "config", "services.ini")));
            Assert.True(new ChartsWorker(mt5Path, TradingPlatform.Mt5Terminal).IsExpertOnTheSomeChart(new ReceiverEa()));
        }
    }
}
