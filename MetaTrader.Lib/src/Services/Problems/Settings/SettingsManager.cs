/*
 * Finds when the XML settings files a terminal holds for a source or receiver expert no longer
 * match that expert, and rewrites them on a fix. The constructor derives the roaming data folder
 * from MtPath and picks a writer by the expert's runtime type. Each check reads the file under
 * both the terminal folder and the data folder, retrying failed reads, and compares it with the
 * expert and the registry keys. A fix writes through the chosen writer without checking again.
 */
using System;
using System.IO;
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Dependency.Registry;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using WelroTor.Lib;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using MetaTrader.Lib.Services.Installation.Actions.Config;

namespace MetaTrader.Lib.Services.Problems.Settings
{
    public class SettingsManager : ProblemManager, ILocalizationNode
    {
        private readonly IExpertData _expert;
        private readonly string _terminalDataFolder;
        private readonly ConfigExpertReader _configReader;
        private readonly ConfigExpertAction _configUpdater;
        private readonly IRegistryService _registryService;

        public static LocalizationItem ErrorMessage = new LocalizationItem("Expert settings changed", "ErrorMessage");
     
        public static LocalizationItem Label =
            new LocalizationItem("Copier Expert Advisor Settings", "Label");

        public static LocalizationItem Info = new LocalizationItem(
            "This option helps to maintain consistency between the EA and the terminal settings, minimizing the risk of errors caused by mismatched settings.\n\n" +
            "To fix the issue, the program updates the settings in the trading terminal to match those in the EA, ensuring that the trading signals are accurate and effective.",
            "Info"
        );

        public SettingsManager(IExpertData expert, Func<RoleType, string, Guid> getGuidTerminal, bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.Settings]
        )
        {
            Type = ProblemManagerType.Settings;
            Message = ErrorMessage;
            Name = Label;
            _expert = expert;
            MtPath = expert.MtPath;
            _terminalDataFolder = MtUtils.GetPathOfTerminalDataFolderByType(MtPath, TerminalDataFolderType.Roaming);
            _configReader = new ConfigExpertReader(getGuidTerminal);

            ConfigExpertAction configUpdater;

            // Only SourceData and ReceiverData are handled; any other expert type makes the
            // constructor throw NotSupportedException.
            switch (_expert)
            {
                case SourceData source:
                    configUpdater = new ConfigSourceWriter(source, _terminalDataFolder);
                    break;
                case ReceiverData receiver:
                    configUpdater = new ConfigReceiverWriter(receiver, _terminalDataFolder);
                    break;
                default:
                    throw new NotSupportedException($"{nameof(SettingsManager)} : {_expert.GetType()}");
            }

            _configUpdater = configUpdater;
            // The registry service is resolved once here and supplies the serial key and key on
            // every comparison.
            _registryService = Host.GetService<IRegistryService>();

        }

        public override void ChangeLanguage()
        {
            Name = Label;
            Message = ErrorMessage;
        }

        public override void CheckProblem(object sender, System.Timers.ElapsedEventArgs e)
        {
            ChangeStatus(CheckSettingsFile() ? StatusType.Ok : StatusType.Error);
        }

        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                // True is returned whenever PerformAction returns; if it throws, the task faults
                // instead.
                _configUpdater.PerformAction();
                return true;
            });
        }

        /// <summary>
        /// Compares expert data in xml files located in .../MQL4/Files or .../MQL5/Files of the terminal folder and its data folder
        /// with the settings of this expert
        /// </summary>
        private bool CheckSettingsFile()
        {
            // Mt5Terminal maps to MQL5, and every other platform maps to MQL4.
            var mqlVersion = _expert.TradingPlatform == TradingPlatform.Mt5Terminal ? 5 : 4;
            // MtSource gets the source config file name, and every other EaType gets the receiver
            // one.
            var fileName = _expert.EaType == EaType.MtSource ? Const.GetFile[ConstFile.SourceConfig_XML] : Const.GetFile[ConstFile.ReceiverConfig_XML];

            // сравниваем данные с файлами конфигураций провайдера/получателя
            var configFilePath = GetPathToFileInMql(mqlVersion, MtPath, fileName);
            var dataFolderConfigFilePath = GetPathToFileInMql(mqlVersion, _terminalDataFolder, fileName);

            // Both copies must pass, so a mismatch in either the terminal folder or the data
            // folder reports Error.
            return EqualFile(configFilePath) && EqualFile(dataFolderConfigFilePath);
        }

        private bool EqualFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                // With no path there is nothing to compare, and this counts as a match rather than
                // an error.
                return true;
            }

            var directory = Path.GetDirectoryName(path);

            if (string.IsNullOrWhiteSpace(directory) || !Directory.Exists(directory))
            {
                // A missing folder also counts as a match; only a failed read or different values
                // give false.
                return true;
            }

            var fileExist = LoadSettings(path);

            if (fileExist == null)

            {
                // Every read attempt failed, so the settings count as changed.
                return false;
            }

            // The file must carry the registry's SerialKey and Key as SerialKey and MasterKey, and
            // the expert's EqualsSettings must accept it.
            return fileExist.SerialKey == _registryService.SerialKey && fileExist.MasterKey == _registryService.Key && _expert.EqualsSettings(fileExist);
        }

        private ExpertData LoadSettings(string configFilePath, int tryCount = 10)
        {
            // Any exception triggers an immediate retry with no delay, up to tryCount reads. With
            // tryCount at 0 or less nothing is read, and null comes back after the log line.
            while (tryCount > 0)
            {
                try
                {
                    var expert = _configReader.ReadXmlSettings(configFilePath, _expert.EaType);
                    return expert;
                }
                catch (Exception)
                {
                    tryCount--;
                }
            }

            // This is logged only after every attempt failed, and the caught exceptions are
            // discarded.
            Logger.Info(LoggerTag.MT_SettingsProblems, $"LoadSettings, Read config error, path: {configFilePath}");

            return null;
        }

        private string GetPathToFileInMql(int mqlVersion, string pathToTerminal, string fileName)
        {
            if (string.IsNullOrWhiteSpace(pathToTerminal))
            {
                return string.Empty;
            }

            // A terminal path X with version 4 gives X\MQL4\Files, and the returned path is that
            // folder plus fileName.
            var mqlPath = Path.Combine(pathToTerminal, $"MQL{mqlVersion}", "Files");

            // Without an MQLn folder the empty path counts as a match, as the settings writer skips
            // such a folder; otherwise MQLn/Files is created if it is absent.
            if (!Directory.Exists(Path.GetDirectoryName(mqlPath)))
            {
                return string.Empty;
            }

            // Because the folder is created here, a check can create MQLn\Files, and EqualFile
            // then finds its directory and goes on to read.
            Utils.CreateDirIfNotExist(mqlPath);

            return Path.Combine(mqlPath, fileName);
        }
    }
}
