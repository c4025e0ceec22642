/*
 * Checks that the configured terminal folder exists and holds the executable for its platform, and
 * reports TerminalPathError otherwise. It cannot repair the path itself, so it hands the fix to
 * the base class only when an ExternalFixer is set.
 */
using System;
using System.IO;
using System.Timers;
using Common.Constants;
using Common.Localization;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.Services.Problems.TerminalPath
{
    /// <summary>
    /// Проверяет наличие пути терминала в настройках copier
    /// </summary>
    public sealed class TerminalPathManager : ProblemManager, ILocalizationNode
    {
        public static LocalizationItem ErrorMessage = new LocalizationItem("Invalid terminal path","ErrorMessage");
        

        public TerminalPathManager(string mtPath, TradingPlatform platform, bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.TerminalPath]
        )
        {
            Type = ProblemManagerType.TerminalPath;
            Message = ErrorMessage;
            MtPath = mtPath;
            Platform = platform;
        }

        public override void ChangeLanguage()
        {
            Message = ErrorMessage;
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            // Mt4Terminal needs terminal.exe and Mt5Terminal needs terminal64.exe in MtPath.
            // CheckPath runs first, so a blank path never reaches Path.Combine, and any other
            // platform always fails.
            var isCorrectInfo = Platform switch
                                {
                                    TradingPlatform.Mt4Terminal => CheckPath() && File.Exists(Path.Combine(MtPath, "terminal.exe")),
                                    TradingPlatform.Mt5Terminal => CheckPath() && File.Exists(Path.Combine(MtPath, "terminal64.exe")),
                                    _ => false
                                };

            // Failure sets TerminalPathError rather than the plain Error status.
            ChangeStatus(isCorrectInfo ? StatusType.Ok : StatusType.TerminalPathError);
        }

        private bool CheckPath()
        {
            return !string.IsNullOrWhiteSpace(MtPath) && Directory.Exists(MtPath);
        }

        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            if (ExternalFixer != null)
            {
                return base.FixAsync(ct);
            }

            // Because the method is not async, this throw happens as soon as FixAsync is called,
            // before any task exists.
            throw new NullReferenceException($"{nameof(TerminalPathManager)} : ExternalFixer is null");
        }
    }
}
