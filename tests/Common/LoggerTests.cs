/*
 * Sends lines to the logger and reads its files back: plain lines go to the rolling file named by
 * the pattern, and lines with a key go to a dated file in that key's own folder under the cTrader
 * logs path.
 */
using System;
using System.IO;
using System.Threading;
using Common.Constants;
using Common.Logger;
using Xunit;

namespace WelroTor.Tests.Common
{
    public class LoggerTests
    {
        /// <summary>
        /// Polls up to 100 times at 100 ms, about 10 s in all, and returns the whole file once it
        /// holds the text, since lines reach the file after the logging call returns.
        /// </summary>
        internal static string ReadWhenContains(string file, string text)
        {
            for (var i = 0; i < 100; i++)
            {
                if (File.Exists(file))
                {
                    // FileShare.ReadWrite lets the read open the file while the logger still holds
                    // it open for writing.
                    using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    var content = new StreamReader(stream).ReadToEnd();
                    if (content.Contains(text)) return content;
                }
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException($"'{text}' never reached {file}");
        }

        [Fact]
        public void LinesReachTheRollingFileInTheTemplateAndKeyedLinesTheirOwnFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "wt-logs-" + Guid.NewGuid().ToString("N"));
            // Both paths are moved into a fresh temp folder before Init, so the logger writes
            // there and not to the real log folders.
            Const.GetPath[ConstPath.CtLogs] = Path.Combine(dir, "CTraders");
            Const.GetPattern[ConstPatterns.LogCopier] = Path.Combine(dir, "copier-.log");

            Logger.Init(ConstPatterns.LogCopier);
            Logger.Info(LoggerTag.FC_Main, "first line", "second line");
            Logger.Error("Terminal 1", LoggerTag.CT_Task, new InvalidOperationException("broken"), "keyed line");

            var day = DateTime.Now.ToString("yyyyMMdd");
            // The rolling file gets the day inserted before the extension: copier-.log becomes
            // copier-yyyyMMdd.log.
            var main = ReadWhenContains(Path.Combine(dir, $"copier-{day}.log"), "second line");
            // The first message gets its own line: two spaces, time with milliseconds, UTC offset,
            // level and tag.
            Assert.Matches(@"(?m)^  \d\d:\d\d:\d\d\.\d{3} [+-]\d\d:\d\d \[Information\] \[FC_Main\] first line\r?$", main);
            Assert.DoesNotContain("keyed line", main);

            // The keyed file is CTraders, then the key as a folder, then yyyyMMdd.log; waiting for
            // the exception text means the whole entry has arrived.
            var keyed = ReadWhenContains(Path.Combine(dir, "CTraders", "Terminal 1", $"{day}.log"), "broken");
            Assert.Contains("[Error] [CT_Task] keyed line", keyed);
            Assert.Contains("System.InvalidOperationException: broken", keyed);
        }
    }
}
