/*
 * Reports whether the terminal process is running and starts the terminal on a fix. The check
 * finds the process by the executable path set through WithTerminalExe, so that call must come
 * before the first check. The fix starts the terminal from the MtPath given to the constructor.
 */
using System.IO;
using System.Timers;
using Common.Constants;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.Services.Problems.TerminalLaunched
{
    public class TerminalLaunchedManager : ProblemManager, ILocalizationNode
    {
        public static LocalizationItem ErrorMessage = new LocalizationItem("Terminal is not launched", "ErrorMessage");
        public static LocalizationItem Label = new LocalizationItem("Terminal Status Check", "Label");

        public static LocalizationItem Info = new LocalizationItem(
            "This feature helps ensure that the software can connect to the trading terminal and execute trades without interruptions.\n\n" +
            "Every 2 seconds (by default) WelroTor checks if the trading terminal is running, ensuring that it is available for trading operations.\n\n" +
            "To fix the issue, the program automatically launches the trading terminal.",
            "Info"
        );

        private string _terminalExe { get; set; }

        /// <summary>
        /// The interval reaches the base in milliseconds, so 2 seconds becomes 2000; null uses the
        /// default step for TerminalLaunched.
        /// </summary>
        public TerminalLaunchedManager(string mtPath, bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.TerminalLaunched]
        )
        {
            Type = ProblemManagerType.TerminalLaunched;
            Message = ErrorMessage;
            Name = Label;
            MtPath = mtPath;
        }
        
        
        public TerminalLaunchedManager WithTerminalExe(string exe)
        {
            _terminalExe = exe;
            return this;
        }

        public override void ChangeLanguage()
        {
            Name = Label;
            Message = ErrorMessage;
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            // Any process related to the executable path means Ok, and no such process means
            // Error.
            var isCorrectInfo = MtUtils.GetRelatedProcessByExePath(_terminalExe) != null;
            ChangeStatus(isCorrectInfo ? StatusType.Ok : StatusType.Error);
        }

        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // True only means the start call returned without throwing; it does not wait
                    // for the process to appear.
                    MtUtils.StartTerminal(MtPath);
                    return true;
                }
                catch (FileNotFoundException e)
                {
                    // Only a missing file is caught, logged and turned into false; any other
                    // exception faults the task.
                    Logger.Error(LoggerTag.MT_StartTerminal, e, "Error in terminal launched manager");
                    return false;
                }
            });
        }
    }
}
