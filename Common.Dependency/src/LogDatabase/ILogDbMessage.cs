/*
 * One stored log record: numeric id, terminal name and path, receive time, message type as an int,
 * message text and a help address string.
 */
using System;

namespace Common.Dependency.LogDatabase
{
    public interface ILogDbMessage
    {
        int Id { get; set; }

        string TerminalName { get; set; }

        DateTime TimeGetMessage { get; set; }

        int TypeMessage { get; set; }

        string MessageText { get; set; }

        string HelpAddress { get; set; }

        string TerminalPath { get; set; }
    }
}
