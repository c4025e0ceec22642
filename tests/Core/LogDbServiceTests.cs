/*
 * Checks that the log database service creates its file on construction, stores rows with quotes
 * and times intact, and that a second instance reads the rows the first one wrote.
 */
using System;
using System.IO;
using Common.Constants;
using WelroTor.Lib.Services.LogDatabase;
using Xunit;

namespace WelroTor.Tests.Core
{
    public class LogDbServiceTests
    {
        [Fact]
        public void CreatesTheDatabaseAddsAndReadsRows()
        {
            // The path is set before the service is built, since building it creates the database
            // file there.
            Const.GetPath[ConstPath.LogDatabase] = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ExpertLogs.db");
            var service = new LogDbService();
            Assert.True(File.Exists(Const.GetPath[ConstPath.LogDatabase]));
            Assert.Empty(service.GetAllLogMessages());

            var time = new DateTime(2026, 3, 4, 5, 6, 7);
            service.AddLog(new LogDbMessage { TerminalName = "MT4 one", TimeGetMessage = time, TypeMessage = 2, MessageText = "it's 'quoted'", TerminalPath = @"C:\MT4" });
            service.AddLog(new LogDbMessage { TerminalName = "MT5 two", TimeGetMessage = time, TypeMessage = 1 });

            // A new service reads the same file, so rows persist beyond the instance that added
            // them.
            var rows = new LogDbService().GetAllLogMessages();
            Assert.Equal(2, rows.Count);
            // Ids start at 1 and rows come back in the order they were added.
            Assert.Equal(1, rows[0].Id);
            Assert.Equal("it's 'quoted'", rows[0].MessageText);
            Assert.Equal(time, rows[0].TimeGetMessage);
            Assert.Equal("MT5 two", rows[1].TerminalName);
        }
    }
}
