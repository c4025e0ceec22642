/*
 * Copies from BaseReceiverData the options that the task reader uses: the age-filter switch and
 * its limit in minutes, the read retry count, the terminal name for logs, and Delay.
 */
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Tasks.File
{
    public class TaskFileReaderSettings
    {
        public bool IsEnableIgnoreTimeOrders { get; set; }
        public int ExpirationMinutes { get; set; }
        public int Attempts { get; set; }
        public int Delay { get; set; }
        public string TerminalName { get; set; }
        
        public TaskFileReaderSettings(BaseReceiverData data)
        {
            IsEnableIgnoreTimeOrders = data.IsEnableIgnoreTimeOrders;
            ExpirationMinutes = data.ExpirationMinutes;
            Attempts = data.NumberOfTries;
            // Passed to Task.Delay, so this is the pause in milliseconds between dispatched batch
            // tasks.
            Delay = data.IntervalBetweenAttempts;
            TerminalName = data.NameInScheme;
        }
    }
}
