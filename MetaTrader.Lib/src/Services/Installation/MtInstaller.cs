/*
 * Builds, and later runs, an ordered list of install actions that put an expert advisor (EA) into
 * a MetaTrader terminal. PrepareActionsForThisTerminal does one preparation pass using
 * ExpertData.MtPath as the data folder, then a second pass for the roaming data folder if MtUtils
 * finds one. Each pass appends four groups of actions to InstallActions: an EA configuration
 * writer, file-copy actions, chart add or remove actions, and, for MT5, a service-enable action.
 * Some work happens at once during preparation rather than being queued: icon bitmaps are copied,
 * and on MT5 terminals with no chart holding the EA, MtUtils.InstallExpertMT5 is called.
 * PerformInstallActions is meant to run afterwards and executes the queued actions in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Common.Constants;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using WelroTor.Lib;
using WelroTor.Lib.Data.EA;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.UI.Controls.InfoBox;
using WelroTor.Lib.UI.Windows.Modal;
using MetaTrader.Lib.Data.ChartModels;
using MetaTrader.Lib.Services.Installation.Actions;
using MetaTrader.Lib.Services.Installation.Actions.Config;
using MetaTrader.Lib.Services.Installation.Models;

namespace MetaTrader.Lib.Services.Installation
{
    public class MtInstaller : ILocalizationNode
    {
        #region Fields

        /// <summary>
        /// Filled by PrepareActionsForThisTerminal and executed in order by PerformInstallActions;
        /// the list is only ever appended to, so preparing twice queues a second set of actions.
        /// </summary>
        public readonly List<IInstallAction> InstallActions;

        public string StartedByDomainUser { get; set; }
        public ExpertData ExpertData { get; }

        #endregion

        #region ILocalizationNode

        /// <summary>
        /// These three localized texts make up the dialog that PerformInstallActions shows when an
        /// action hits UnauthorizedAccessException.
        /// </summary>
        public static LocalizationItem AccessError = new LocalizationItem(
            "Access is denied",
            nameof(AccessError)
        );
        public static LocalizationItem PleaseMove = new LocalizationItem(
            "Please move the terminal into another folder and try again.",
            nameof(PleaseMove)
        );
        public static LocalizationItem CannotGetAccess = new LocalizationItem(
            "WelroTor cannot get the access to the terminal folder.",
            nameof(CannotGetAccess)
        );

        #endregion

        #region Constructors

        /// <summary>
        /// A null expertData makes PrepareActionsForThisTerminal return without queuing anything.
        /// </summary>
        public MtInstaller(ExpertData expertData)
        {
            ExpertData = expertData;
            InstallActions = new List<IInstallAction>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns early when there is no ExpertData or MtPath. Otherwise it prepares twice, first
        /// for the terminal path and then for its roaming data folder, so a terminal with both
        /// folders gets two full sets of actions.
        /// </summary>
        public void PrepareActionsForThisTerminal()
        {
            if (ExpertData == null || string.IsNullOrWhiteSpace(ExpertData.MtPath))
                return;

            Logger.Info(LoggerTag.MT_Installation, "Getting data folder of terminal");
            // The local functions below read terminalDataFolderPath when they are called, not when
            // they are declared, so reassigning this variable below sends the second pass to the
            // roaming folder.
            var terminalDataFolderPath = ExpertData.MtPath;
            InternalPrepareActions();
            Logger.Info(LoggerTag.MT_Installation, "Getting data folder of terminal in roaming");
            terminalDataFolderPath = MtUtils.GetPathOfTerminalDataFolderByType(ExpertData.MtPath,
                TerminalDataFolderType.Roaming);
            // With no roaming folder, only the actions from the first pass are kept.
            if (string.IsNullOrEmpty(terminalDataFolderPath))
                return;
            Logger.Info(LoggerTag.MT_Installation, $"Roaming data folder of terminal is {terminalDataFolderPath}");
            InternalPrepareActions();

            // The order here (config, files, charts, services) is the order PerformInstallActions
            // later runs them in.
            void InternalPrepareActions()
            {
                Logger.Info(LoggerTag.MT_Installation, "Preparing features values for EA");
                InstallActions.Add(GetConfigureExpertAction());

                Logger.Info(LoggerTag.MT_Installation, "Preparing actions with copying files into terminal folder");
                InstallActions.AddRange(GetCopyMtFilesActions());

                Logger.Info(LoggerTag.MT_Installation, "Preparing actions with charts");
                InstallActions.AddRange(GetChartsInstallActions());

                Logger.Info(LoggerTag.MT_Installation, "Preparing action with services");
                InstallActions.AddRange(GetServicesInstallActions(terminalDataFolderPath));
            }

            // Gets action which will change configuration for expert
            ConfigExpertAction GetConfigureExpertAction()
            {
                // The writer is chosen by EaType. The as-cast passes null if the runtime type of
                // ExpertData does not match that EaType.
                switch (ExpertData.EaType)
                {
                    case EaType.MtSource:
                        return new ConfigSourceWriter(ExpertData as SourceData, terminalDataFolderPath);
                    case EaType.MtReceiver:
                        return new ConfigReceiverWriter(ExpertData as ReceiverData, terminalDataFolderPath);
                    default:
                        throw new InvalidDataException(
                            "Unknown type of expertData in GetAppropriateUpdateAction");
                }
            }

            // Returns copy actions only for files whose copy in the terminal differs by hash from
            // the bundled source, so an unchanged file is never queued again.
            IEnumerable<IInstallAction> GetCopyMtFilesActions()
            {
                List<IInstallAction> returnedActions = new List<IInstallAction>();
                // Because && binds tighter than ||, this returns an empty list when the path is
                // blank or when neither an MQL5 nor an MQL4 folder exists.
                if (string.IsNullOrWhiteSpace(terminalDataFolderPath) ||
                    !Directory.Exists(Path.Combine(terminalDataFolderPath, "MQL5")) &&
                    !Directory.Exists(Path.Combine(terminalDataFolderPath, "MQL4")))
                    return returnedActions;

                var filesToCopy = new List<MtFile>();

                // When both folders exist, MQL5 wins and MT5 files are chosen.
                if (Directory.Exists(Path.Combine(terminalDataFolderPath, "MQL5")))
                {
                    string exePath;
                    // The first line of the origin file is taken as the folder of the terminal
                    // executable; without that file, MtPath itself is checked.
                    string originFilePath = Path.Combine(terminalDataFolderPath, Const.GetFile[ConstFile.Origin_TXT]);
                    if (!File.Exists(originFilePath))
                    {
                        exePath = ExpertData.MtPath;
                    }
                    else
                    {
                        using (StreamReader streamReader = new StreamReader(originFilePath))
                        {
                            exePath = streamReader.ReadLine();
                        }
                    }

                    // Files are 64-bit only if terminal64.exe sits in exePath. For example,
                    // exePath "C:\T" containing terminal64.exe gives SetFilesToCopy(5, "64"). A
                    // null first line becomes "", so the check uses a relative path.
                    SetFilesToCopy(5, File.Exists(Path.Combine(exePath ?? "", "terminal64.exe")) ? "64" : "32");
                }
                else
                {
                    //if we cat only mql4 installed we want 32bit version of files
                    SetFilesToCopy(4, "32");
                }

                // The target folder comes from MtFileInstaller based on the file type. Hashing
                // both paths lets an identical, already-installed file be skipped.
                foreach (MtFile file in filesToCopy)
                {
                    //Get path to file in terminal folder.
                    string pathToMtFile = Path.Combine(MtFileInstaller.GetFolderPathForFile(file, terminalDataFolderPath), file.SourceFileName);
                    //if the file in terminal is equal to the source one we skip this stage
                    if (Utils.AllFilesEqualByHash(new[] { file.SourceFilePath, pathToMtFile }))
                        continue;
                    returnedActions.Add(new FileInstallAction(file, pathToMtFile));
                }

                // This runs at once during preparation, not as a queued action, whenever an MQL4
                // or MQL5 folder exists.
                GetSymbolsSpecificationsFile();

                return returnedActions;

                // Adds two entries, the EA and the library DLL, plus the AllSymbols service for
                // MT5. For example, SourceData with (5, "64") gives SourceEA ex5, the DLL from the
                // "64" subfolder and AllSymbols ex5. MT4 always gets the DLL from the root Files
                // folder.
                void SetFilesToCopy(int mtVersion, string osBit)
                {
                    if (!(ExpertData is SourceData) && !(ExpertData is ReceiverData))
                        throw new InvalidDataException("ExpertData type is not supported");

                    string filesPath = Const.GetPath[ConstPath.Files];
                    string expertFilePathMt4;
                    string expertFilePathMt5;
                    string expertFilePathLibMt5;
                    switch (ExpertData)
                    {
                        case SourceData _:
                            expertFilePathMt4 = Path.Combine(filesPath, Const.GetFile[ConstFile.MtSourceEA_EX4]);
                            expertFilePathMt5 = Path.Combine(filesPath, Const.GetFile[ConstFile.MtSourceEA_EX5]);
                            // The "64" subfolder is used only when the terminal is MT5 and 64-bit;
                            // every other case takes the DLL from filesPath directly.
                            if (osBit == "64" && mtVersion == 5)
                                expertFilePathLibMt5 = Path.Combine(filesPath, "64", Const.GetFile[ConstFile.MtSourceEACpp_DLL]);
                            else
                                expertFilePathLibMt5 = Path.Combine(filesPath, Const.GetFile[ConstFile.MtSourceEACpp_DLL]);
                            break;
                        case ReceiverData _:
                            expertFilePathMt4 = Path.Combine(filesPath, Const.GetFile[ConstFile.MtReceiverEA_EX4]);
                            expertFilePathMt5 = Path.Combine(filesPath, Const.GetFile[ConstFile.MtReceiverEA_EX5]);
                            if (osBit == "64" && mtVersion == 5)
                                expertFilePathLibMt5 = Path.Combine(filesPath, "64", Const.GetFile[ConstFile.MtReceiverEACpp_DLL]);
                            else
                                expertFilePathLibMt5 = Path.Combine(filesPath, Const.GetFile[ConstFile.MtReceiverEACpp_DLL]);
                            break;
                        default:
                            throw new NotSupportedException($"{nameof(SetFilesToCopy)} : {ExpertData.GetHashCode()}");
                    }

                    // The DLL entry is added for MT4 too, not only for MT5.
                    filesToCopy.AddRange(new[]
                    {
                        new MtFile
                        {
                            SourceFilePath = mtVersion == 5 ? expertFilePathMt5 : expertFilePathMt4,
                            FileType = MtFileType.ExpertAdvisor
                        },
                        new MtFile
                        {
                            SourceFilePath = expertFilePathLibMt5,
                            FileType = MtFileType.Library
                        }
                    });
                    if (mtVersion == 5)
                    {
                        var servicePathName = Path.Combine(filesPath, Const.GetFile[ConstFile.AllSymbols_EX5]);
                        filesToCopy.Add(new MtFile()
                        {
                            SourceFilePath = servicePathName,
                            FileType = MtFileType.Services
                        });
                    }
                }
            }

            // Copies every .bmp from the app's IconsMT folder into the Images folder of MQL5 (or
            // MQL4 if MQL5 is absent), overwriting existing files. Images is created even when
            // IconsMT is missing.
            void GetSymbolsSpecificationsFile()
            {
                var imagesPath = Path.Combine(terminalDataFolderPath, Directory.Exists(Path.Combine(terminalDataFolderPath, "MQL5")) ? "MQL5" : "MQL4", "Images");
                Utils.CreateDirIfNotExist(imagesPath);
                var imagesPathInApp = Path.Combine(Const.AppPath, "IconsMT");
                if (!Directory.Exists(imagesPathInApp))
                    return;
                foreach (var imagePath in Directory.GetFiles(Path.Combine(Const.AppPath, "IconsMT"), "*.bmp"))
                {
                    // Keeps the part after the last separator, so only the bare file name is used
                    // under imagesPath.
                    var imageName = imagePath.Substring(imagePath.LastIndexOf(Path.DirectorySeparatorChar)+1);
                    File.Copy(imagePath, Path.Combine(imagesPath, imageName), true);
                }
            }

            // Keeps one chart already holding this EA as the main chart and queues removal for
            // every other chart holding it, and for every chart holding the opposite EA. If no
            // main chart is found, it installs the EA another way, depending on the terminal type.
            List<IInstallAction> GetChartsInstallActions()
            {
                string expertName = GetNewExpertName(ExpertData.EaType);
                Logger.Info(LoggerTag.MT_Installation, "Try to get charts with " + expertName);
                // Returns an empty list if reading the charts fails, so the code then behaves as
                // if the EA is on no chart.
                var chartsWithNewExperts = GetChartsByExpertName(terminalDataFolderPath, expertName);
                var mainChartWithExpert = GetChart();
                // Every matching chart except the main one counts as a clone; when the main chart
                // is null, all matching charts land here.
                var chartsToChange =
                    chartsWithNewExperts.Where(chart => chart != mainChartWithExpert).ToList();
                var result = new List<IInstallAction>();
                // With no main chart, MT5 terminals get InstallExpertMT5 right away and no chart
                // action, while MT4 terminals get a new chart queued. Each check also looks at the
                // roaming terminal path when it differs from the current folder.
                if (mainChartWithExpert == null)
                {
                    var terminalPathInRoamingFolder = MtUtils.GetTerminalPathInRoamingFolder(terminalDataFolderPath);
                    if (Directory.Exists(Path.Combine(terminalDataFolderPath, "MQL5")) || (!terminalDataFolderPath.Equals(terminalPathInRoamingFolder) && Directory.Exists(Path.Combine(terminalPathInRoamingFolder, "MQL5"))))
                    {
                        MtUtils.InstallExpertMT5(terminalDataFolderPath, expertName);
                    }
                    else if (Directory.Exists(Path.Combine(terminalDataFolderPath, "MQL4")) || (!terminalDataFolderPath.Equals(terminalPathInRoamingFolder) && Directory.Exists(Path.Combine(terminalPathInRoamingFolder, "MQL4"))))
                    {
                        Logger.Info(LoggerTag.MT_Installation,
                            "There where no old charts with appropriate EA type so we will create a new one");
                        mainChartWithExpert = GetNewChartWithExpert(terminalDataFolderPath, expertName);
                        result.Add(new ChartInstallAction(mainChartWithExpert));
                    }
                }

                List<Chart> chartsToRemove = new List<Chart>();

                //for all charts in this terminal we should remove installed Source and Receiver EAs (their clones)
                var chartsWithOppositeExpert = GetOppositeExpertsWhichShouldBeRemoved();
                if (chartsToChange.Count > 0)
                {
                    Logger.Info(LoggerTag.MT_Installation,
                        $"Need to remove {chartsToChange.Count} charts with clone installed WelroTor EAs");
                    chartsToRemove.AddRange(chartsToChange);
                }

                if (chartsWithOppositeExpert.Count > 0)
                {
                    Logger.Info(LoggerTag.MT_Installation,
                        $"Need to remove {chartsWithOppositeExpert.Count} charts with installed opposite WelroTor EAs(to remove cyclicality)");
                    chartsToRemove.AddRange(chartsWithOppositeExpert);
                }

                // Each removal is a ChartInstallAction built with its second argument set to true,
                // the form used here for removals; these come after any new-chart action in
                // result.
                result.AddRange(chartsToRemove.Select(x => new ChartInstallAction(x, true)));
                return result;

                // When the symbols file gives any symbols, only a chart whose symbol is in that
                // list is accepted, and there is no fallback. For example, charts on XAUUSD with a
                // symbols list lacking XAUUSD give null. Without symbols, the first chart is used.
                Chart GetChart()
                {
                    if (chartsWithNewExperts.Count == 0)
                        return null;
                    
                    string[] allSymbols = MtUtils.GetAllSymbolsFromFile(terminalDataFolderPath, ExpertData.TradingPlatform);
                    if (allSymbols != null && allSymbols.Length > 0)
                    {
                        return chartsWithNewExperts.FirstOrDefault(x => x != null && allSymbols.Contains(x.Symbol));
                    }

                    if (chartsWithNewExperts[0] != null)
                    {
                        return chartsWithNewExperts[0];
                    }

                    return null;
                }
            }

            // These names must match the strings GetChartsByExpertType maps back to EaType, or
            // opposite-EA detection will miss charts.
            string GetNewExpertName(EaType eaType)
            {
                switch (eaType)
                {
                    case EaType.MtSource:
                        return "SourceEA";
                    case EaType.MtReceiver:
                        return "ReceiverEA";
                    default:
                        throw new ArgumentOutOfRangeException("eaType is not supported in GetNewExpertName");
                }
            }

            // Source and Receiver are treated as opposites. Any other EaType throws, which ends
            // the whole preparation.
            List<Chart> GetOppositeExpertsWhichShouldBeRemoved()
            {
                EaType oppositeExpert;
                switch (ExpertData.EaType)
                {
                    case EaType.MtSource:
                        oppositeExpert = EaType.MtReceiver;
                        break;
                    case EaType.MtReceiver:
                        oppositeExpert = EaType.MtSource;
                        break;
                    default:
                        throw new NotSupportedException($"{nameof(GetOppositeExpertsWhichShouldBeRemoved)} : " +
                                                        $"{ExpertData.EaType}");
                }

                return GetChartsByExpertType(terminalDataFolderPath, oppositeExpert);
            }

            // Queues the AllSymbols service only for the MT5 platform and only when the data
            // folder has an MQL5 directory; any other case returns an empty list.
            List<IInstallAction> GetServicesInstallActions(string dataPath)
            {
                List<IInstallAction> actionsServices = new List<IInstallAction>();
                if (ExpertData.TradingPlatform != TradingPlatform.Mt5Terminal)
                    return actionsServices;
                if (string.IsNullOrWhiteSpace(dataPath) || !Directory.Exists(Path.Combine(dataPath, "MQL5")))
                    return actionsServices;

                actionsServices.Add(new ServiceEnableAction(dataPath, "AllSymbols", Const.GetFile[ConstFile.AllSymbols_EX5]));
                return actionsServices;
            }
        }

        /// <summary>
        /// Runs the actions in list order. The first UnauthorizedAccessException stops the
        /// remaining actions, shows the access dialog with MtPath, and is logged. Other exceptions
        /// are not caught here.
        /// </summary>
        public void PerformInstallActions()
        {
            Logger.Info(LoggerTag.MT_Installation, "Start installation actions for terminal " + ExpertData.NameInScheme);

            try
            {
                InstallActions.ForEach(x => x.PerformAction());
            }
            catch (UnauthorizedAccessException unEx)
            {
                ModalWindow.Show(new InfoBox((string)CannotGetAccess, ExpertData.MtPath, (string)PleaseMove), AccessError);
                Logger.Error(LoggerTag.MT_Installation, unEx, "Error unauthorized access");
            }
        }

        /// <summary>
        /// Failures while reading charts are logged at Info level and give an empty list instead of
        /// an exception, and charts with no expert never match.
        /// </summary>
        private List<Chart> GetChartsByExpertName(string terminalDataFolder, string expertName)
        {
            List<Chart> chartsWithExpert = new List<Chart>();
            try
            {
                chartsWithExpert.AddRange(GetAllChartsByTerminalDataFolder(terminalDataFolder)
                    .Where(chart => chart.Expert?.Name == expertName));
            }
            catch (Exception e)
            {
                Logger.Info(LoggerTag.MT_Installation, "Can not get chart with expert name: " + e.Message);
            }

            return chartsWithExpert;
        }

        /// <summary>
        /// Charts are read from the last profile of the data folder, chosen for the terminal's
        /// trading platform.
        /// </summary>
        private IEnumerable<Chart> GetAllChartsByTerminalDataFolder(string terminalDataFolder)
        {
            return MtUtils.GetAllCharts(MtUtils.GetLastProfilePath(terminalDataFolder, ExpertData.TradingPlatform));
        }

        /// <summary>
        /// Only builds the Chart in memory at a new name inside the last profile; nothing in this
        /// method writes it to disk.
        /// </summary>
        public Chart GetNewChartWithExpert(string terminalDataFolderPath, string expertName)
        {
            var lastProfilePath = MtUtils.GetLastProfilePath(terminalDataFolderPath, ExpertData.TradingPlatform);
            var chartName = MtUtils.GetNameForNewChart(lastProfilePath);
            var chartPath = Path.Combine(lastProfilePath, chartName);
            var chart = new Chart(chartPath);

            //If we succeeded in getting symbol from default.tpl or from otherCharts we set this symbol else we will
            //receive random symbol because i do not know what is the default symbol if it is not mentioned in the charts at all
            var symbol = MtUtils.GetSymbolFromDefaultChartOrDataFolder(terminalDataFolderPath);
            // When no symbol is found, the chart keeps whatever symbol the Chart constructor gave
            // it.
            if (!string.IsNullOrEmpty(symbol))
                chart.Symbol = symbol;

            chart.Expert = new Expert
            {
                Name = expertName,
                Flags = "343"
            };
            return chart;
        }

        /// <summary>
        /// Expert names other than SourceEA and ReceiverEA map to EaType.None, so a request for
        /// None would match charts running unrelated experts; charts with no expert are always
        /// excluded.
        /// </summary>
        private List<Chart> GetChartsByExpertType(string terminalDataFolderPath, EaType eaType)
        {
            return GetAllChartsByTerminalDataFolder(terminalDataFolderPath)
                .Where(chart =>
                    chart.Expert != null &&
                    (chart.Expert.Name == "SourceEA"
                        ? EaType.MtSource
                        : chart.Expert.Name == "ReceiverEA"
                            ? EaType.MtReceiver
                            : EaType.None) == eaType).ToList();
        }

        #endregion
    }
}
