/*
 * Tests how terminal-side files in a data folder are read or cleaned up. MtInfoReader fills
 * account fields from the UTF-16 AccountInfo.csv in MQL4/Files. TerminalErrorCollector takes the
 * lines of TerminalProblems.csv and consumes the file. ConfigRemoveAction deletes EA settings
 * files in a portable terminal.
 */
using System;
using System.IO;
using System.Text;
using Common.Primitives.Enums;
using MetaTrader.Lib.Data;
using MetaTrader.Lib.Services.Installation.Actions.Config;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Models;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using Xunit;

namespace WelroTor.Tests.MetaTrader
{
    public class TerminalFilesTests
    {
        [Fact]
        public void AccountInfoIsReadFromTheDataFolderUntilABadValue()
        {
            var (mtPath, dataFolder) = MtFixture.Terminal(mt5: false, roaming: true);
            var info = Path.Combine(dataFolder, "MQL4", "Files", "AccountInfo.csv");
            // Pairs are key:value, one per line, with commas also separating them. AcTime is in
            // seconds, so 3600 becomes one hour of session time. Signal becomes CountDeal, and the
            // trailing NUL characters are tolerated.
            MtFixture.Write(info, "Name:John Smith\r\nBroker:Demo Ltd\r\nNumber:12345,AcTime:3600\r\nSignal:7\0\0", Encoding.Unicode);
            var data = new SourceData { MtPath = mtPath };

            new MtInfoReader().Update(data);
            // InstallDate is taken from the creation time of terminal.exe in the install folder.
            Assert.Equal(File.GetCreationTime(Path.Combine(mtPath, "terminal.exe")), data.InstallDate);
            Assert.Equal(("John Smith", "Demo Ltd", "12345"), (data.AccountName, data.AccountBroker, data.AccountNumber));
            Assert.Equal(TimeSpan.FromHours(1), data.LastSessionActiveTerminal);
            Assert.Equal(7, data.CountDeal);

            // A value that is no number stops the reading; what came before it is kept.
            MtFixture.Write(info, "Name:Jane\r\nSignal:many\r\nBroker:Other", Encoding.Unicode);
            // Name becomes Jane. Reading then stops at "many", so the Broker line after it is
            // never applied: Demo Ltd and the count of 7 remain.
            new MtInfoReader().Update(data);
            Assert.Equal(("Jane", "Demo Ltd", 7), (data.AccountName, data.AccountBroker, data.CountDeal));
        }

        [Fact]
        public void TerminalProblemsAreTakenOnceFromTheDataFolder()
        {
            var (mtPath, dataFolder) = MtFixture.Terminal(mt5: true, roaming: true);
            // The lines are split on newlines and returned exactly as written, whether they use
            // semicolons or tabs.
            var log = MtFixture.Write(Path.Combine(dataFolder, "MQL5", "Files", "TerminalProblems.csv"), "1700000000;2;Order failed\n1700000060\t0\tStarted");

            Assert.Equal(new[] { "1700000000;2;Order failed", "1700000060\t0\tStarted" },
                new TerminalErrorCollector(mtPath, TradingPlatform.Mt5Terminal).ErrorCollection);
            // Reading deletes the file. A second collector then gets null rather than an empty
            // list.
            Assert.False(File.Exists(log));
            Assert.Null(new TerminalErrorCollector(mtPath, TradingPlatform.Mt5Terminal).ErrorCollection);
        }

        [Fact]
        public void EaSettingsFilesAreRemovedWhenTheTerminalHasNoRoamingFolder()
        {
            // A portable MT5 terminal, so the files sit under its own MQL5/Files. Both the source
            // and the receiver settings files are removed, even though the data passed in is a
            // ReceiverData.
            var (mtPath, _) = MtFixture.Terminal(mt5: true, roaming: false);
            var source = MtFixture.Write(Path.Combine(mtPath, "MQL5", "Files", "configSource.xml"), "<settings />");
            var receiver = MtFixture.Write(Path.Combine(mtPath, "MQL5", "Files", "configReceiver.xml"), "<settings />");

            new ConfigRemoveAction().RemoveSettings(new ReceiverData { MtPath = mtPath, TradingPlatform = TradingPlatform.Mt5Terminal });
            Assert.False(File.Exists(source));
            Assert.False(File.Exists(receiver));
        }
    }
}
