using System;

namespace CTrader.Lib.v2.Tasks.File
{
    /// <summary>
    /// What a received task does to the receiver's position or order (TaskFileModel.Update).
    /// </summary>
    public enum TaskType
    {
        None,
        Open,
        PartialOpen,
        PartialClose,
        Modify,
        Delete
    }

    /// <summary>
    /// Written into the task file's custom parameters as an integer, so the numbers are the
    /// format.
    /// </summary>
    [Flags]
    public enum CtFlags
    {
        EMPTY = 0,
        IS_MARKET_BASE = 1,
        IS_PENDING_BASE = 2,
        IS_PARTIAL_OPEN = 4
    }
}
