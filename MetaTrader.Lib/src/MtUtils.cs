/*
 * Locates MetaTrader terminal installs, their data folders and profile folders, starts and stops
 * terminal processes, and edits chart files so an expert is attached. Path lookups build on one
 * another: a terminal path resolves to a roaming data folder through
 * GetTerminalPathInRoamingFolder, then to the newest profile folder, and that folder is where
 * chart files are read, created or rewritten. For MT4 profiles, candidate lastprofile files under
 * the install, a VirtualStore copy and the roaming folder are compared by write time, and the
 * newest one names the profile. The only shared mutable state is the scheduler task counter used
 * by StartTerminal. The last methods parse semicolon-separated problem-type settings, with or
 * without a per-type timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Common.Constants;
using Common.Logger;
using Common.Primitives.Enums;
using WelroTor.Lib;
using MetaTrader.Lib.Data.ChartModels;
using MetaTrader.Lib.Services.Charts;

namespace MetaTrader.Lib
{
    /// <summary>
    /// Stateless helpers; every method works from the paths passed in and from the file system,
    /// process list and environment at call time.
    /// </summary>
    public static class MtUtils
    {
        /// <summary>
        /// The first entry is the fallback symbol wherever none can be found, and the whole list is
        /// the preferred set when a symbol is picked from history file names.
        /// </summary>
        public static string[] DefaultMtSymbols = new[]
        {
            "EURUSD",
            "GBPUSD",
            "USDCHF",
            "USDJPY",
            "USDCNH",
            "AUDUSD",
            "NZDUSD",
            "USDCAD",
            "USDSEK"
        };

        /// <summary>
        /// Order matters: symbol detection cuts a history file name at the first of these strings
        /// it finds, checking "1" before the others.
        /// </summary>
        public static string[] TimeFrames =
        {
            "1",
            "5",
            "15",
            "30",
            "60",
            "240",
            "1440",
            "10080",
            "43200"
        };

        /// <summary>
        /// Suffix for scheduler task names; StartTerminal increments it after every attempt,
        /// whether or not schtasks succeeded, so each call within a process run uses a new name.
        /// </summary>
        private static int _schedulerTaskNumber = 0;

        #region Terminal Process

        /// <summary>
        /// Returns an empty list when the folder is missing; only .chr files directly in the folder
        /// are parsed, not those in subfolders.
        /// </summary>
        public static List<Chart> GetAllCharts(string profilePath)
        {
            if (!Directory.Exists(profilePath)) return new List<Chart>();

            var charts = new List<Chart>();
            var chartPaths = Directory.GetFiles(profilePath, "*.chr", SearchOption.TopDirectoryOnly);
            foreach (var chartPath in chartPaths)
            {
                if (string.IsNullOrWhiteSpace(chartPath)) continue;
                // Each file gets its own reader, which is disposed once its chart has been taken.
                using (var reader = new ChartReader(chartPath))
                {
                    reader.Read();
                    charts.Add(reader.GetChart());
                }
            }

            return charts;
        }

        /// <summary>
        /// Looks for terminal.exe first and falls back to terminal64.exe; if neither exists it
        /// throws instead of returning null, so callers that pass its result straight on also
        /// throw.
        /// </summary>
        public static string GetTerminalExe(string mtPath)
        {
            var mtExePath = Path.Combine(mtPath, "terminal.exe");
            if (!File.Exists(mtExePath))
                mtExePath = mtExePath.Replace(".exe", "64.exe");
            if (!File.Exists(mtExePath))
                throw new FileNotFoundException(".exe is not exist by path " + mtPath);
            return mtExePath;
        }

        /// <summary>
        /// Finds a process with the exe's file name that runs in the caller's Windows session and
        /// whose main module path matches exactly; any exception while enumerating is swallowed and
        /// yields null.
        /// </summary>
        public static Process GetRelatedProcessByExePath(string exePath)
        {
            try
            {
                var sessionID = Process.GetCurrentProcess().SessionId;
                // Reading MainModule of another process can throw, which is why the whole query
                // sits inside the try.
                return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exePath))
                    .FirstOrDefault(p => p != null && p.SessionId == sessionID && p?.MainModule?.FileName == exePath);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// GetTerminalExe is called outside the try, so a missing terminal exe surfaces as
        /// FileNotFoundException; only Win32Exception from the kill itself is swallowed.
        /// </summary>
        public static void KillRelatedProcessByMtPath(string mtPath)
        {
            var relatedTerminalProcess = GetRelatedProcessByExePath(GetTerminalExe(mtPath));
            if (relatedTerminalProcess == null) return;
            if (relatedTerminalProcess.HasExited) return;

            try
            {
                relatedTerminalProcess.Kill();
                // Waits without a timeout, so this call returns only after the process has exited.
                relatedTerminalProcess.WaitForExit();
            }
            catch (Win32Exception)
            {
            }
        }


        /// <summary>
        /// True when a terminal or terminal64 process is running from exactly this install's exe.
        /// </summary>
        public static bool IsLaunched(string terminalPath)
        {
            Logger.Info(LoggerTag.MT_Utils, $"Check if terminal is launched with path {terminalPath}");
            return GetTerminalProcess(GetTerminalExe(terminalPath), true) != null;
        }

        /// <summary>
        /// Checks processes named terminal and terminal64; the first whose main module path equals
        /// the given path, compared case-sensitively, is returned, otherwise null.
        /// </summary>
        public static Process GetTerminalProcess(string terminalExePath, bool isWriteLog = true)
        {
            Logger.Info(LoggerTag.MT_Utils, $"GetTerminalProcess with terminal exe path {terminalExePath}");
            var processes = Process.GetProcessesByName("terminal").ToList();
            processes.AddRange(Process.GetProcessesByName("terminal64"));
            foreach (var process in processes)
                try
                {
                    // Session 0 and below are skipped, which leaves only processes in interactive
                    // sessions.
                    if (process.ProcessName == "csrss" || process.SessionId <= 0) continue;

                    if (process.MainModule?.FileName == terminalExePath)
                    {
                        return process;
                    }
                }
                catch (Win32Exception ex)
                {
                    // Need Administrator permission for program to access to process.
                    Logger.Error(LoggerTag.MT_Utils, ex,
                        $"Has not access to process with id {process.Id} and name {process.ProcessName}");
                }
                catch (Exception e)
                {
                    // Any other failure for one process is logged and the loop moves on to the
                    // next.
                    Logger.Error(LoggerTag.MT_Utils, e, nameof(GetTerminalProcess));
                }

            return null;
        }

        /// <summary>
        /// On Windows with major version 6 or higher the terminal is launched through a one-off
        /// Task Scheduler task, so it is started by the scheduler rather than as a child of this
        /// process; older systems start the exe directly.
        /// </summary>
        public static void StartTerminal(string terminalPath)
        {
            var terminalExe = GetTerminalExe(terminalPath);
            if (Environment.OSVersion.Version.Major >= 6)
            {
                var startInfo = new ProcessStartInfo
                {
                    RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true,
                    FileName = Path.Combine(Environment.SystemDirectory, "schtasks.exe"),
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                try
                {
                    // The /f flag overwrites a task of the same name; the MONTHLY schedule only
                    // satisfies /create, since the task is run at once below.
                    startInfo.Arguments =
                        $"/create /f /tn WelroTor_Task_{_schedulerTaskNumber} /sc MONTHLY /tr \"{terminalExe}\"";
                    Process.Start(startInfo)?.WaitForExit();

                    startInfo.Arguments = $"/run /tn WelroTor_Task_{_schedulerTaskNumber}";
                    // Create and run are awaited so the task exists before it runs; the delete
                    // that follows is started without waiting.
                    Process.Start(startInfo)?.WaitForExit();

                    startInfo.Arguments = $"/delete /tn WelroTor_Task_{_schedulerTaskNumber} /f";
                    Process.Start(startInfo);
                }
                catch (Exception ex)
                {
                    Logger.Error(LoggerTag.MT_StartTerminal, ex,
                        $"Error when try to create process windows task scheduler for terminal path {terminalPath}");
                }

                _schedulerTaskNumber++;
                // Fallback: one second later, if no matching terminal process is found, the exe is
                // started directly with the /savecred argument.
                Task.Run(() =>
                {
                    Thread.Sleep(1000);
                    if (!IsLaunched(terminalPath))
                        Process.Start(terminalExe, "/savecred");
                });
            }
            else
            {
                Process.Start(terminalExe, "/savecred");
            }
        }

        /// <summary>
        /// Close MT Terminal application without waiting for all resources to be disposed
        /// </summary>
        /// <param name="terminalPath"></param>
        public static void ShutDown(string terminalPath)
        {
            // Kills at once with no close request; a missing exe or process is logged or ignored,
            // never thrown.
            try
            {
                var process = GetTerminalProcess(GetTerminalExe(terminalPath), false);
                process?.Kill();
            }
            catch (Exception ex)
            {
                Logger.Error(LoggerTag.MT_Utils, ex, "Error when ShutDown");
            }
        }

        /// <summary>
        /// Close MT Terminal application
        /// </summary>
        /// <param name="terminalPath"></param>
        public static void StopTerminal(string terminalPath)
        {
            // Asks the main window to close first, gives the process 5000 ms to exit, then kills
            // it; errors are logged rather than thrown.
            try
            {
                var process = GetTerminalProcess(GetTerminalExe(terminalPath), false);
                if (process == null) return;

                process.CloseMainWindow();
                if (!process.WaitForExit(5000))
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(LoggerTag.MT_Utils, ex, "Error when StopTerminal");
            }
        }
        #endregion

        /// <summary>
        /// Returns the MQL5 subfolder if present, else MQL4, else empty; appending the number to
        /// the combined path yields for example "dir\MQL5".
        /// </summary>
        public static string GetMQLFolderPath(string dirPath)
        {
            if (string.IsNullOrWhiteSpace(dirPath))
            {
                return string.Empty;
            }

            var mqlPrefix = Path.Combine(dirPath, "MQL");
            if (Directory.Exists(mqlPrefix + 5))
            {
                return mqlPrefix + 5;
            }

            if (Directory.Exists(mqlPrefix + 4))
            {
                return mqlPrefix + 4;
            }

            return string.Empty;
        }

        /// <summary>
        /// Root_Terminal returns the path unchanged; Roaming resolves it through the roaming lookup
        /// and may therefore return empty.
        /// </summary>
        public static string GetPathOfTerminalDataFolderByType(string mtRootPath,
            TerminalDataFolderType terminalDataFolderType)
        {
            switch (terminalDataFolderType)
            {
                case TerminalDataFolderType.Root_Terminal:
                    return mtRootPath;
                case TerminalDataFolderType.Roaming:
                    return GetTerminalPathInRoamingFolder(mtRootPath);
                default:
                    throw new ArgumentOutOfRangeException($"Invalid {terminalDataFolderType}");
            }
        }

        /// <summary>
        /// Searches the Terminal folder under the MetaQuote data path for a data folder belonging
        /// to this install; empty means none was found.
        /// </summary>
        public static string GetTerminalPathInRoamingFolder(string mtPath)
        {
            if (string.IsNullOrWhiteSpace(mtPath))
            {
                return string.Empty;
            }

            var terminalRoot = Path.Combine(Const.GetPath[ConstPath.MetaQuote], "Terminal");
            if (!Directory.Exists(terminalRoot))
            {
                return string.Empty;
            }

            // Only folders that contain MQL4 or MQL5 are considered; a folder matches when it is
            // the given path itself or its origin file's first line equals the path, both compared
            // case-sensitively.
            foreach (var directory in Directory.GetDirectories(terminalRoot))
            {
                if (string.IsNullOrWhiteSpace(GetMQLFolderPath(directory)))
                {
                    continue;
                }

                if (mtPath.Equals(directory))
                {
                    return directory;
                }

                if (TryGetMtPathFromOriginFile(directory, out var path) && string.Equals(mtPath, path))
                {
                    return directory;
                }
            }

            // When no folder matched, a path already inside the user's roaming AppData, compared
            // without case, is taken to be a data folder itself and returned unchanged.
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!mtPath.StartsWith(appData, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            return mtPath;
        }

        /// <summary>
        /// Reads the first line of the origin file in the folder, trimmed; the result is true only
        /// when that line is non-empty, and any read error gives false with an empty path.
        /// </summary>
        private static bool TryGetMtPathFromOriginFile(string originFileDir, out string path)
        {
            path = string.Empty;
            if (string.IsNullOrWhiteSpace(originFileDir))
            {
                return false;
            }

            var originFilePath = Path.Combine(originFileDir, Const.GetFile[ConstFile.Origin_TXT]);
            if (!File.Exists(originFilePath))
            {
                return false;
            }

            try
            {
                using (var reader = new StreamReader(originFilePath))
                {
                    path = reader.ReadLine()?.Trim() ?? string.Empty;
                    return path != string.Empty;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the next free chart file name: a missing folder gives "chart01.chr", and since
        /// the counter starts at 1 an empty folder gives "chart02.chr".
        /// </summary>
        public static string GetNameForNewChart(string chartsFolder)
        {
            if (!Directory.Exists(chartsFolder)) return "chart01.chr";

            var lastNumberInFilename = 1;
            foreach (var filePath in Directory.GetFiles(chartsFolder))
            {
                var fileName = Path.GetFileName(filePath);
                if (string.IsNullOrEmpty(fileName)) continue;
                // The name is lowercased and compared ignoring case, so files such as
                // "Chart05.chr" count as well.
                if (!fileName.ToLower().StartsWith("chart", true, CultureInfo.CurrentCulture)) continue;

                // Takes the digits between "chart" and "chr" in the lowercased full path; names
                // with no digits there fail to parse and are skipped.
                var regex = new Regex("(?<=chart)([0-9]*)(?=.chr)");
                var res = regex.Match(filePath.ToLower()).Value;
                if (!int.TryParse(res, out var intRes)) continue;
                if (intRes <= lastNumberInFilename) continue;
                lastNumberInFilename = intRes;
            }

            // Example: chart01.chr and chart07.chr give a highest number of 7, so "chart08.chr";
            // the "00" format pads to two digits and larger numbers keep all their digits.
            return $"chart{(lastNumberInFilename + 1):00}.chr";
        }

        /// <summary>
        /// Writes a fresh chart file carrying the expert into the newest MT5 profile folder; a
        /// blank symbol or the default "EURUSD" is replaced by a symbol detected from the data
        /// folder.
        /// </summary>
        private static void WriteNewChartMT5(string terminalDataFolder, string expertName, string symbol = "EURUSD")
        {
            var chartSymbol = symbol;
            if (string.IsNullOrWhiteSpace(symbol) || symbol == "EURUSD")
                chartSymbol = GetSymbolFromDefaultChartOrDataFolder(terminalDataFolder);

            var chart = Chart.InitData(expertName, chartSymbol);
            var chartsFolder = GetLastProfileMt5Path(terminalDataFolder);
            var chartFilename = GetNameForNewChart(chartsFolder);
            var chartPath = Path.Combine(chartsFolder, chartFilename);

            // Creates the profile folder if needed and writes the chart text, passing retryTimes:
            // 10 to Extensions.TryAction.
            Extensions.TryAction(() =>
            {
                Utils.CreateDirByFilePath(chartPath);
                File.WriteAllText(chartPath, chart);
            }, retryTimes: 10);
        }

        /// <summary>
        /// Picks a symbol from the .hst history files anywhere under the data folder, falling back
        /// to the first default symbol when the folder is missing or no symbol is found.
        /// </summary>
        public static string GetSymbolFromDefaultChartOrDataFolder(string terminalDataFolder)
        {
            var chartSymbol = DefaultMtSymbols.FirstOrDefault() ?? "EURUSD";
            if (string.IsNullOrWhiteSpace(terminalDataFolder) || !Directory.Exists(terminalDataFolder))
            {
                Logger.Info(LoggerTag.MT_Utils,
                    $"GetSymbolFromDefaultChartOrDataFolder wrong path to directory {terminalDataFolder}");
                return chartSymbol;
            }

            try
            {
                var hstFiles = Directory.GetFiles(terminalDataFolder, "*.hst", SearchOption.AllDirectories);
                if (hstFiles.Length > 0)
                {
                    // The first file's time is the starting maximum; only files strictly newer
                    // than the running maximum are collected, so the list holds successively newer
                    // files and the first file itself is never added.
                    var lastWriteTime = File.GetLastWriteTime(hstFiles[0]);
                    var defaultChartSymbols = new List<string>();
                    foreach (var file in hstFiles)
                    {
                        if (lastWriteTime < File.GetLastWriteTime(file))
                        {
                            lastWriteTime = File.GetLastWriteTime(file);
                            var lastIndex = file.LastIndexOf(Env.SEP);
                            if (lastIndex != -1)
                            {
                                // Keeps the part after the last separator, then cuts it at the
                                // first TimeFrames string found; for example "EURUSD1440.hst" is
                                // cut at index 6, where "1" occurs, giving "EURUSD".
                                chartSymbol = file.Substring(lastIndex + 1);
                            }

                            foreach (var tf in TimeFrames)
                            {
                                var indexTf = chartSymbol.IndexOf(tf);
                                if (indexTf != -1)
                                {
                                    chartSymbol = chartSymbol.Substring(0, indexTf);
                                    break;
                                }
                            }

                            defaultChartSymbols.Add(chartSymbol);
                        }
                    }

                    // A collected symbol from DefaultMtSymbols wins; failing that a random
                    // collected symbol is returned, and with nothing collected result is null so
                    // the fallback symbol is returned.
                    var result = defaultChartSymbols.FirstOrDefault(x => DefaultMtSymbols.Contains(x));
                    if (string.IsNullOrWhiteSpace(result) && defaultChartSymbols.Count > 0)
                    {
                        var index = new Random().Next(0, defaultChartSymbols.Count);
                        return defaultChartSymbols[index];
                    }

                    return result ?? chartSymbol;
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught; other exceptions from the scan reach the caller.
                Logger.Error(LoggerTag.MT_Utils, ex, "Failed to read character from charts");
            }

            return chartSymbol;
        }

        /// <summary>
        /// Dispatches on platform and throws for any platform other than MT4 and MT5.
        /// </summary>
        public static string GetLastProfilePath(string terminalPath, TradingPlatform platform = TradingPlatform.Mt4Terminal)
        {
            switch (platform)
            {
                case TradingPlatform.Mt4Terminal:
                    return GetLastProfileMt4Path(terminalPath);
                case TradingPlatform.Mt5Terminal:
                    return GetLastProfileMt5Path(terminalPath);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Profiles folder inside the roaming data folder, or empty when the install has no roaming
        /// folder.
        /// </summary>
        private static string GetRoamingProfileFolder(string terminalPath)
        {
            var roamingPath = GetTerminalPathInRoamingFolder(terminalPath);
            if (string.IsNullOrWhiteSpace(roamingPath))
            {
                return string.Empty;
            }

            return Path.Combine(roamingPath, Const.GetPath[ConstPath.Mt4Profiles]);
        }

        /// <summary>
        /// Chooses among up to three lastprofile files: under the install's profiles folder, under
        /// its VirtualStore copy and under its roaming data folder; the newest by UTC write time
        /// wins, and terminalProfilesPath is moved along with the choice.
        /// </summary>
        private static string GetLastProfileMt4Path(string terminalPath)
        {
            try
            {
                var terminalProfilesPath = GetTerminalProfilesPath(terminalPath);
                var roamingProfileLogPath = !string.IsNullOrEmpty(terminalProfilesPath)
                    ? Path.Combine(terminalProfilesPath, Const.GetFile[ConstFile.LastProfile_INI])
                    : null;

                var virtualProfilesPath = TerminalVirtualProfilesPath(terminalPath);
                var virtualProfileLogPath = !string.IsNullOrEmpty(virtualProfilesPath)
                    ? Path.Combine(virtualProfilesPath, Const.GetFile[ConstFile.LastProfile_INI])
                    : null;

                var roamingProfileFolder = GetRoamingProfileFolder(terminalPath);
                var profileLogPathAtRoaming = !string.IsNullOrEmpty(roamingProfileFolder)
                    ? Path.Combine(roamingProfileFolder, Const.GetFile[ConstFile.LastProfile_INI])
                    : null;

                // When the install's own file exists it is the baseline: the VirtualStore file
                // replaces it if newer, then the roaming file replaces the current choice if newer
                // still.
                if (File.Exists(roamingProfileLogPath))
                {
                    if (File.Exists(virtualProfileLogPath))
                    {
                        var fInfoVirtualStore = new FileInfo(virtualProfileLogPath);
                        var fInfoProfileLog = new FileInfo(roamingProfileLogPath);
                        if (fInfoVirtualStore.LastWriteTimeUtc > fInfoProfileLog.LastWriteTimeUtc)
                        {
                            roamingProfileLogPath = virtualProfileLogPath;
                            terminalProfilesPath = TerminalVirtualProfilesPath(terminalPath);
                        }
                    }

                    if (File.Exists(profileLogPathAtRoaming))
                    {
                        var fInfoRoaming = new FileInfo(profileLogPathAtRoaming);
                        var fInfoProfileLog = new FileInfo(roamingProfileLogPath);
                        if (fInfoRoaming.LastWriteTimeUtc > fInfoProfileLog.LastWriteTimeUtc)
                        {
                            roamingProfileLogPath = profileLogPathAtRoaming;
                            terminalProfilesPath = roamingProfileFolder;
                        }
                    }
                }
                else if (File.Exists(virtualProfileLogPath) && File.Exists(profileLogPathAtRoaming))
                {
                    var fInfoVirtualStore = new FileInfo(virtualProfileLogPath);
                    var fInfoProfileLog = new FileInfo(profileLogPathAtRoaming);
                    if (fInfoVirtualStore.LastWriteTimeUtc > fInfoProfileLog.LastWriteTimeUtc)
                    {
                        roamingProfileLogPath = virtualProfileLogPath;
                        terminalProfilesPath = TerminalVirtualProfilesPath(terminalPath);
                    }
                    else
                    {
                        roamingProfileLogPath = profileLogPathAtRoaming;
                        terminalProfilesPath = roamingProfileFolder;
                    }
                }
                else
                {
                    // With at most one of the other files present, whichever exists is used; if
                    // neither does, the path stays on the install's missing file and the default
                    // profile is returned below.
                    if (File.Exists(virtualProfileLogPath))
                    {
                        roamingProfileLogPath = virtualProfileLogPath;
                        terminalProfilesPath = TerminalVirtualProfilesPath(terminalPath);
                    }

                    if (File.Exists(profileLogPathAtRoaming))
                    {
                        roamingProfileLogPath = profileLogPathAtRoaming;
                        terminalProfilesPath = roamingProfileFolder;
                    }
                }

                if (File.Exists(roamingProfileLogPath))
                {
                    using (var reader = new StreamReader(roamingProfileLogPath))
                    {
                        // The first line names the profile; the folder is created if missing so
                        // callers always get an existing directory on this path.
                        var profileName = reader.ReadLine();
                        if (!string.IsNullOrEmpty(profileName))
                        {
                            var lastProfilePath = Path.Combine(terminalProfilesPath, profileName);
                            Utils.CreateDirIfNotExist(lastProfilePath);
                            return lastProfilePath;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(LoggerTag.MT_Utils, e,
                    $"Error where GetLastProfilePath with terminal path {terminalPath} and trading platform {TradingPlatform.Mt4Terminal}");
            }

            // Reached on any exception and whenever no usable profile name was read; the default
            // profile folder is returned without being created.
            return GetDefaultProfilePath(terminalPath);
        }

        /// <summary>
        /// Null for a blank terminal path; otherwise the "default" folder under the install's
        /// profiles folder.
        /// </summary>
        private static string GetDefaultProfilePath(string terminalPath)
        {
            if (string.IsNullOrWhiteSpace(terminalPath))
            {
                return null;
            }

            var terminalProfilesPath = GetTerminalProfilesPath(terminalPath);
            if (string.IsNullOrWhiteSpace(terminalProfilesPath))
            {
                return null;
            }

            return Path.Combine(terminalProfilesPath, "default");
        }

        private static string GetTerminalProfilesPath(string terminalPath)
        {
            if (string.IsNullOrWhiteSpace(terminalPath))
            {
                return null;
            }

            return Path.Combine(terminalPath, Const.GetPath[ConstPath.Mt4Profiles]);
        }

        /// <summary>
        /// When the install has no VirtualStore copy this returns the install's own profiles
        /// folder, so in the MT4 comparison the install and VirtualStore candidates can be the same
        /// file.
        /// </summary>
        private static string TerminalVirtualProfilesPath(string terminalPath)
        {
            if (string.IsNullOrWhiteSpace(terminalPath))
            {
                return string.Empty;
            }

            if (!HasVirtualFolder(terminalPath))
            {
                return Path.Combine(terminalPath, Const.GetPath[ConstPath.Mt4Profiles]);
            }

            var virtualTerminalPath = GetTerminalPathInVirtualStoreOrEmptyString(terminalPath);
            if (!string.IsNullOrEmpty(virtualTerminalPath) && Directory.Exists(virtualTerminalPath))
            {
                return Path.Combine(virtualTerminalPath, Const.GetPath[ConstPath.Mt4Profiles]);
            }

            return Path.Combine(terminalPath, Const.GetPath[ConstPath.Mt4Profiles]);
        }

        private static bool HasVirtualFolder(string terminalPath)
        {
            var virtualStorePath = GetTerminalPathInVirtualStoreOrEmptyString(terminalPath);
            return !string.IsNullOrEmpty(virtualStorePath);
        }

        /// <summary>
        /// Builds LOCALAPPDATA\VirtualStore\Program files, adding " (x86)" when the Program Files
        /// folder name ends that way, then appends only the last folder name of the terminal path;
        /// any missing piece or folder gives an empty string.
        /// </summary>
        private static string GetTerminalPathInVirtualStoreOrEmptyString(string terminalPath)
        {
            var localAppDataPath = Environment.GetEnvironmentVariable("LOCALAPPDATA");
            if (string.IsNullOrEmpty(localAppDataPath))
            {
                return "";
            }

            var program = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var virtualStoreProgramFiles = Path.Combine(localAppDataPath, "VirtualStore", "Program files");
            virtualStoreProgramFiles += program.EndsWith(" (x86)") ? " (x86)" : "";
            if (!Directory.Exists(virtualStoreProgramFiles))
            {
                return "";
            }

            // Only the final folder name is used, so an install nested several folders deep is
            // looked up directly under the VirtualStore Program files folder.
            var dirName = new DirectoryInfo(terminalPath).Name;
            if (string.IsNullOrEmpty(dirName))
            {
                return "";
            }

            var virtualMt = Path.Combine(virtualStoreProgramFiles, dirName);
            if (string.IsNullOrEmpty(virtualMt) || !Directory.Exists(virtualMt))
            {
                return "";
            }

            return virtualMt;
        }

        /// <summary>
        /// Profile folder named by the ProfileLast setting of the MT5 common config file, or
        /// "Default" when none is found.
        /// </summary>
        private static string ProfilePath(string terminalPath)
        {
            var profile = GetMT5DefaultProfile(Path.Combine(terminalPath, Const.GetPath[ConstPath.Mt5ConfigCommon]));
            var profilePath = Path.Combine(terminalPath, Const.GetPath[ConstPath.Mt5Profiles], profile);
            return profilePath;
        }

        /// <summary>
        /// Returns the text after the first 12 characters of the first line starting with
        /// "ProfileLast"; that prefix is 11 characters, so one character after it, such as "=", is
        /// dropped too.
        /// </summary>
        private static string GetMT5DefaultProfile(string configFile)
        {
            if (string.IsNullOrWhiteSpace(configFile) || !File.Exists(configFile)) return "Default";

            try
            {
                using (var reader = new StreamReader(configFile))
                {
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine()?.Trim();
                        if (string.IsNullOrWhiteSpace(line)) continue;
                        if (line.StartsWith("ProfileLast"))
                        {
                            return line.Substring(12);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(LoggerTag.MT_Utils, e,
                    $"Error where GetMT5DefaultProfile with config file {configFile}");
            }

            return "Default";
        }

        /// <summary>
        /// Chooses between the install and its roaming data folder by comparing the newest file
        /// under the install's common config path with the newest file anywhere in the roaming
        /// folder.
        /// </summary>
        private static string GetLastProfileMt5Path(string terminalPath)
        {
            var roamingPath = GetTerminalPathInRoamingFolder(terminalPath);
            // With a blank terminal path the roaming lookup also returns empty, so the profile
            // path is built on an empty root.
            if (string.IsNullOrWhiteSpace(terminalPath)) return ProfilePath(roamingPath);
            if (string.IsNullOrWhiteSpace(roamingPath) || !Directory.Exists(roamingPath))
                return ProfilePath(terminalPath);

            var configWriteTime = LastModifyPath(Path.Combine(terminalPath, Const.GetPath[ConstPath.Mt5ConfigCommon]), TradingPlatform.Mt5Terminal);
            var roamingWriteTime = LastModifyPath(roamingPath, TradingPlatform.Mt5Terminal);

            Logger.Info(LoggerTag.MT_Utils,
                $"GetLastProfileMt5Path terminalPath: {terminalPath}, roamingPath: {roamingPath}");
            // Ties, including both times being the default value when nothing was found, choose
            // the roaming folder.
            return ProfilePath(configWriteTime > roamingWriteTime ? terminalPath : roamingPath);
        }

        /// <summary>
        /// Newest file write time under a directory, searched recursively; for platforms other than
        /// MT5 or a missing directory the default DateTime is returned.
        /// </summary>
        private static DateTime LastModifyPath(string path, TradingPlatform platform = TradingPlatform.Mt5Terminal)
        {
            if (platform == TradingPlatform.Mt5Terminal)
            {
                if (Directory.Exists(path))
                {
                    // When no file exists the default DateTime is returned below.
                    var lastWriteTimeFile =
                        GetLastWriteTimeFile(Directory.GetFiles(path, "*.*", SearchOption.AllDirectories));
                    if (!string.IsNullOrEmpty(lastWriteTimeFile))
                        return File.GetLastWriteTime(lastWriteTimeFile);
                }
            }

            return default;
        }

        /// <summary>
        /// Returns the path with the latest write time; when the first entry does not exist the
        /// result is empty without checking the rest, and later missing files are skipped.
        /// </summary>
        private static string GetLastWriteTimeFile(string[] files)
        {
            if (files == null || files.Length == 0 || !File.Exists(files[0]))
            {
                return string.Empty;
            }

            var lastWriteTimeFile = files[0];
            for (var i = 1; i < files.Length; i++)
            {
                if (File.Exists(files[i]) && File.GetLastWriteTime(files[i]) > File.GetLastWriteTime(lastWriteTimeFile))
                {
                    lastWriteTimeFile = files[i];
                }
            }

            return lastWriteTimeFile;
        }

        /// <summary>
        /// Attaches an expert and symbol to the charts of the newest MT5 profile, creating a chart
        /// if the profile has none; returns true as soon as one chart is rewritten, so at most one
        /// chart changes per call.
        /// </summary>
        public static bool InstallExpertMT5(string terminalDataFolderPath, string expertName,
            string symbol = null)
        {
            symbol = symbol ?? DefaultMtSymbols.FirstOrDefault() ?? "EURUSD";
            if (!TryGetChartsPath(terminalDataFolderPath, out var chartsPath))
            {
                return false;
            }

            var charts = GetCharts(chartsPath, terminalDataFolderPath, expertName, symbol);
            for (var i = 0; i < charts.Length; i++)
            {
                var destinationFile = charts[i];
                var isAdded = false;
                var isSymbolEqual = false;
                using (var reader = new StreamReader(destinationFile))
                {
                    // Reading stops early once both an "<expert>" line and the exact "symbol="
                    // line for this symbol have been seen.
                    while ((!isAdded || !isSymbolEqual) && !reader.EndOfStream)
                    {
                        var line = reader.ReadLine()?.Trim();
                        if (string.IsNullOrWhiteSpace(line)) continue;
                        if (line == "<expert>") isAdded = true;
                        if (line == "symbol=" + symbol) isSymbolEqual = true;
                    }
                }

                // A chart that already has both is left untouched and the loop moves to the next;
                // if every chart has both, the method returns false.
                if (!(isAdded & isSymbolEqual))
                {
                    var sb = new StringBuilder();
                    var lines = File.ReadAllLines(destinationFile);
                    for (var j = 0; j < lines.Length; j++)
                    {
                        // When the chart lacks it, the expert block is inserted before every
                        // "<window>" line, so a chart with several windows gets several copies.
                        if (lines[j].Trim() == "<window>" && !isAdded)
                        {
                            sb.AppendLine(GetLineToWrite(expertName));
                        }

                        // Every line containing "symbol=" is replaced by the new symbol line.
                        if (lines[j].Contains("symbol=") && !isSymbolEqual)
                        {
                            lines[j] = "symbol=" + symbol;
                        }

                        // The last line gets no newline, so a file that did not end with one still
                        // does not after the rewrite.
                        if (j == lines.Length - 1)
                        {
                            sb.Append(lines[j]);
                        }
                        else
                        {
                            sb.AppendLine(lines[j]);
                        }
                    }

                    // The rewrite goes through Extensions.TryAction with retryTimes: 10, as chart
                    // creation does.
                    Extensions.TryAction(() => { File.WriteAllText(destinationFile, sb.ToString()); }, retryTimes: 10);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Succeeds only when the newest MT5 profile path is non-blank and exists; each failure is
        /// logged.
        /// </summary>
        private static bool TryGetChartsPath(string terminalDataFolderPath, out string chartsPath)
        {
            chartsPath = GetLastProfileMt5Path(terminalDataFolderPath);
            if (string.IsNullOrWhiteSpace(chartsPath))
            {
                Logger.Info(LoggerTag.MT_Utils,
                    $"Install expert mt5 error, empty charts path, terminalDataFolderPath: {terminalDataFolderPath}");
                return false;
            }

            if (!Directory.Exists(chartsPath))
            {
                Logger.Error(LoggerTag.MT_Utils, $"Charts directory not exists, path: {chartsPath}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ensures at least one chart exists by writing one when the folder has no .chr file, then
        /// lists the folder again so the new file is included.
        /// </summary>
        private static string[] GetCharts(string chartsPath, string terminalDataFolderPath, string expertName,
            string symbol)
        {
            if (Directory.GetFiles(chartsPath, "*.chr", SearchOption.TopDirectoryOnly).Length == 0)
            {
                WriteNewChartMT5(terminalDataFolderPath, expertName, symbol);
            }

            return Directory.GetFiles(chartsPath, "*.chr", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Builds the expert block with an "Experts" path to the .ex5 file of the same name, each
        /// line ended by the platform newline.
        /// </summary>
        private static string GetLineToWrite(string expertName)
        {
            var nl = Env.NL;
            return "<expert>" + nl +
                   $"name={expertName}" + nl +
                   $"path=Experts{Env.SEP}{expertName}.ex5{nl}" +
                   "expertmode=5" + nl +
                   "<inputs>" + nl +
                   "</inputs>" + nl +
                   "</expert>" + nl;
        }

        /// <summary>
        /// Reads the all-symbols CSV from the platform's MQL Files folder, one array entry per
        /// line; null when the folder or file is missing.
        /// </summary>
        public static string[] GetAllSymbolsFromFile(string dataFolder, TradingPlatform platform)
        {
            var mqlFilesFolder = GetMqlFilesFolder(dataFolder, platform);
            if (string.IsNullOrWhiteSpace(mqlFilesFolder))
            {
                return null;
            }

            var pathForm = Path.Combine(mqlFilesFolder, Const.GetFile[ConstFile.AllSymbols_CSV]);
            if (!File.Exists(pathForm))
            {
                return null;
            }

            return File.ReadAllLines(pathForm);
        }

        /// <summary>
        /// MT4 maps to MQL4\Files and MT5 to MQL5\Files; another platform combines an empty
        /// segment, giving just "Files" under the data folder.
        /// </summary>
        public static string GetMqlFilesFolder(string dataFolder, TradingPlatform platform)
        {
            if (string.IsNullOrWhiteSpace(dataFolder))
            {
                return string.Empty;
            }

            var mqlFolderPath = Path.Combine(dataFolder, platform == TradingPlatform.Mt4Terminal ? "MQL4" : platform == TradingPlatform.Mt5Terminal ? "MQL5" : string.Empty, "Files");
            if (!Directory.Exists(mqlFolderPath))
            {
                return string.Empty;
            }

            return mqlFolderPath;
        }

        /// <summary>
        /// Splits on ';', trims each entry and keeps the ones that parse as a ProblemManagerType
        /// other than None; unknown names are dropped silently.
        /// </summary>
        public static List<ProblemManagerType> ParseProblemTypes(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return new List<ProblemManagerType>();
            }

            // Empty entries from doubled or trailing semicolons are removed before parsing, so
            // "X;;" is treated as "X".
            var list = str.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var problemTypes = list
                .Select(x => Enum.TryParse(x.Trim(), out ProblemManagerType type) ? type : ProblemManagerType.None)
                .Where(x => x != ProblemManagerType.None);
            return new List<ProblemManagerType>(problemTypes);
        }

        public static List<(ProblemManagerType type, int? customSleepingTimerSeconds)> ParseProblemTypesCustomTimer(
            string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return new List<(ProblemManagerType type, int? customSleepingTimerSeconds)>();
            }

            var list = str.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var problemTypes = list
                .Select(x =>
                {
                    var parts = x.Trim().Split(':');
                    // Each entry must be exactly "Type:seconds" with a timer of at least 1;
                    // "X:0", "X:-5", "X" or "X:1:2" are dropped, as are unknown type names.
                    if (parts.Length != 2 || !int.TryParse(parts[1].Trim(), out var timer) || timer < 1)
                    {
                        return (ProblemManagerType.None, (int?)null);
                    }

                    // A timer that passes the check but comes with an unknown type name still maps
                    // to None and is removed by the filter below.
                    return (Enum.TryParse(parts[0].Trim(), out ProblemManagerType type) ? type :
                        ProblemManagerType.None, new int?(timer));
                })
                .Where(x => x.Item1 != ProblemManagerType.None);
            return new List<(ProblemManagerType type, int? customSleepingTimerSeconds)>(problemTypes);
        }

        /// <summary>
        /// Returns the timer of the first entry with this type; when none matches, FirstOrDefault
        /// yields the default tuple, whose timer is null.
        /// </summary>
        public static int? TryGetCustomTimer(ProblemManagerType type,
            List<(ProblemManagerType type, int? customSleepingTimerSeconds)> customTimers)
        {
            return customTimers.FirstOrDefault(x => x.type == type).customSleepingTimerSeconds;
        }
    }
}
