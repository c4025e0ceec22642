/*
 * Reads and consumes the terminal's problem log. The constructor finds the roaming data folder for
 * the terminal path. It then takes either that folder or the terminal path as the base, depending
 * on which MQL folder exists. Finally it reads TerminalProblems.csv from the Files folder under it
 * into ErrorCollection. If the path, the data folder, both MQL folders or the file are missing,
 * ErrorCollection is left null.
 */
using System.IO;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Models
{
    public class TerminalErrorCollector
    {
        private const string TerminalProblemLogFile = "TerminalProblems.csv";

        public string[] ErrorCollection { get; set; }

        public TerminalErrorCollector(string mtPath, TradingPlatform platform)
        {
            // A blank terminal path leaves ErrorCollection at its default null.
            if(string.IsNullOrWhiteSpace(mtPath)) return;
            var terminalDataFolder = MtUtils.GetPathOfTerminalDataFolderByType(mtPath, TerminalDataFolderType.Roaming);

            if (string.IsNullOrWhiteSpace(terminalDataFolder) ||
                !Directory.Exists(terminalDataFolder))
            {
                return;
            }

            var existsMql4 = Directory.Exists(Path.Combine(terminalDataFolder, "MQL4"));
            var existsMql5 = Directory.Exists(Path.Combine(terminalDataFolder, "MQL5"));

            // If neither MQL4 nor MQL5 exists, there is nowhere to look.
            if (!(existsMql4 | existsMql5))
            {
                ErrorCollection = null;
                return;
            }
            // When the platform's own MQL folder is absent from the data folder, the terminal
            // install path is used instead. For example, an Mt5 terminal whose data folder holds
            // only MQL4 is read from mtPath\MQL5\Files.
            var corPath = platform switch
            {
                TradingPlatform.Mt4Terminal => existsMql4 ? terminalDataFolder: mtPath,
                TradingPlatform.Mt5Terminal => existsMql5 ? terminalDataFolder : mtPath,
                _ => terminalDataFolder
            };
            // Other platforms get an empty segment, which Path.Combine skips, so the file is
            // looked for directly in corPath\Files.
            var mqlString = platform switch
            {
                TradingPlatform.Mt4Terminal => "MQL4",
                TradingPlatform.Mt5Terminal => "MQL5",
                _ => string.Empty
            };
            terminalDataFolder = Path.Combine(corPath, mqlString, "Files");
            if (string.IsNullOrWhiteSpace(terminalDataFolder))
            {
                ErrorCollection = null;
                return;
            }

            var terminalProblemLogFile = Path.Combine(terminalDataFolder, TerminalProblemLogFile);
            
            if (File.Exists(terminalProblemLogFile))
                ParseFile(terminalProblemLogFile);
            else
                ErrorCollection = null;

        }

        private void ParseFile(string path)
        {
            ErrorCollection = File.ReadAllLines(path);
            // The file is deleted right after reading. A second collector for the same terminal
            // then finds no file and yields null, so each line is handed out once.
            File.Delete(path);
        }
    }
}
