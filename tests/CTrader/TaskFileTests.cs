/*
 * Writes a fully filled TaskFileModel twice into a receiver's task folder and checks the folder
 * path, the file names and count, and the exact text of a file. It then checks that a
 * TaskFileReader for the same hash can be disposed right after it is made.
 */
using System;
using System.IO;
using CTrader.Lib.v2;
using CTrader.Lib.v2.Tasks.File;
using Xunit;

namespace WelroTor.Tests.CTrader
{
    public class TaskFileTests
    {
        [Fact]
        public void WriteTaskPutsTheNineteenFieldsIntoANewFileOfTheReceiversTaskFolder()
        {
            TestHost.Init();
            // A fresh hash gives a folder of its own, so only the two files written here are
            // found.
            var hash = Guid.NewGuid().ToString("N");
            var task = new TaskFileModel
            {
                Ticket = "7", Operation = "BUY_LIMIT", SymbolName = "EURUSD", Price = 1.08, StopLoss = 1.07, TakeProfit = 1.1,
                Volume = 0.1, OpenTimeSeconds = 1700000000, Comment = "c", PreviousVolume = 0.25, L_S_TimeDiffHours = 2, MagicNumber = "5",
                AccountNumber = 7000001, AccountEquity = 1.5, AccountBalance = 2, ExpirationTime = 1700003600,
                CtFlags = CtFlags.IS_PENDING_BASE | CtFlags.IS_PARTIAL_OPEN, PositionId = "9", Leverage = 100, SourceTerminal = "src"
            };

            task.WriteTask(hash, "receiver");
            // A second write must add a file, not overwrite the first.
            task.WriteTask(hash, "receiver");

            // APPDATA points into the run's temp folder, set by TestHost's module initializer.
            var folder = Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "WelroTor", hash);
            Assert.Equal(folder, hash.GetTasksFolder());
            var files = Directory.GetFiles(folder);
            Assert.Equal(2, files.Length);
            // The 7 in the name matches the task's Ticket.
            Assert.All(files, f => Assert.Matches(@"[/\\]task_\d+_0_7_\d{1,4}\.dat$", f));
            var bytes = File.ReadAllBytes(files[0]);
            // A first byte other than 0xEF shows that no UTF-8 byte order mark precedes the text.
            Assert.NotEqual(0xEF, bytes[0]);
            // Prices and amounts are written with fixed decimals (1.1 becomes 1.10000, Volume 0.1
            // becomes 0.100), and PositionId and CtFlags share one field as key:value pairs, each
            // ended by &.
            Assert.Equal("7;BUY_LIMIT;EURUSD;1.08000;1.07000;1.10000;0.100;1700000000;c;0.250;2;5;7000001;1.500;2.000;1700003600;PositionId:9&CtFlags:6&;100;src",
                System.Text.Encoding.UTF8.GetString(bytes));

            // The receiver's reader can be stopped as soon as it is made (its watcher is built on
            // the pool, so this is tried several times).
            for (var i = 0; i < 10; i++)
                new TaskFileReader(hash).Dispose();
        }
    }
}
