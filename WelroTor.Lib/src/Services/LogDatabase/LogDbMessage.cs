/*
 * Plain data record for one log row; its property names match the Logs table columns and the
 * parameter names that LogDbService binds.
 */
using System;
using Common.Dependency.LogDatabase;

namespace WelroTor.Lib.Services.LogDatabase
{
    public class LogDbMessage
        : ILogDbMessage
    {
        public int Id { get; set; }
        public string TerminalName { get; set; }
        public DateTime TimeGetMessage { get; set; }
        public int TypeMessage { get; set; }
        public string MessageText { get; set; }
        public string HelpAddress { get; set; }
        public string TerminalPath { get; set; }
    }
}
