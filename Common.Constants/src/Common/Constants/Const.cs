/*
 * Builds the lookup tables that map the sibling enums to file names, web addresses, file-system
 * paths, log patterns and timer steps, once per process. The static constructor fills them in a
 * fixed order because later tables read earlier ones: paths are built from file names, and log
 * patterns are built from the logs path. Paths are rooted at the application's base directory or
 * the user's roaming application-data folder, and a few are left relative. Env supplies the
 * separator that Linker uses to climb directories when the localization save path is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Primitives.Enums;

namespace Common.Constants
{
    public static class Const
    {
        /// <summary>
        /// These are const, so their values are copied into each referencing assembly at compile
        /// time, and changing one means rebuilding those assemblies; the static properties below
        /// are read at run time instead.
        /// </summary>
        public const int DEMO_TRIAL_DAYS = 30;
        public const int MAX_ALLOWED_SOURCES_IN_DEMO_VERSION = 2;
        public const int MAX_ALLOWED_RECEIVERS_IN_DEMO_VERSION = 2;
        public const double LOT_SIZE_TOLERANCE = 0.001;

        /// <summary>
        /// Must stay declared above INVALID_FILENAME_CHARS. Static field initializers run in
        /// textual order before the static constructor, and the Concat below would otherwise
        /// receive null and throw. The result is the platform's invalid file-name characters plus
        /// ';'.
        /// </summary>
        public static char[] INVALID_TASK_CHARS = { ';' };
        public static char[] INVALID_FILENAME_CHARS =
            Path.GetInvalidFileNameChars()
                .Concat(INVALID_TASK_CHARS)
                .ToArray();

        public const string WELROTOR = "WelroTor";
        public const string UPDATER = "Updater";
        public const string PRE_BUILDER = "PreBuilder";

        public static string WELROTOR_APP => "WelroTor.App";
        public static string WELROTOR_UI => "WelroTor.UI";
        public static string WELROTOR_LIB => "WelroTor.Lib";
        public static string UPDATER_APP => "Updater.App";
        public static string PRE_BUILDER_APP => "PreBuilder.App";

        public static string DEFAULT_SCHEMA_CONFIG_NAME => "SchemeConfig";

        public const string SOURCE_EA = "SourceEA";
        public const string RECEIVER_EA = "ReceiverEA";
        public const string ALL_SYMBOLS = "AllSymbols";

        /// <summary>
        /// The two default profile names differ only in the case of the first letter.
        /// </summary>
        public const string MT4_DEFAULT_PROFILE = "default";
        public const string MT5_DEFAULT_PROFILE = "Default";
        public const string FILES_DIR = "Files";
        public const string CONFIGS_DIR = "Configs";

        private const string SITE_BASE_LINK = "https://vendor-site.example/";
        private const string SITE_BASE_LINK_DEBUG = "https://localhost:44301/";

        /// <summary>
        /// Order matters: InitPaths indexes GetFile, so InitFiles must run first, and InitOthers
        /// indexes GetPath[ConstPath.Logs], so InitPaths must run before it. An exception in any
        /// step surfaces as a TypeInitializationException on first use of Const, and the type stays
        /// unusable for the rest of the process.
        /// </summary>
        static Const()
        {
            InitLinks();
            InitFiles();
            InitPaths();
            InitOthers();
        }

        #region Files

        /// <summary>
        /// Holds a bare file name with no directory for every ConstFile member; for example,
        /// Updater_TMP_EXE maps to Updater.App.tmp.exe.
        /// </summary>
        public static Dictionary<ConstFile, string> GetFile { get; private set; }
        private static void InitFiles()
        {
            GetFile = new Dictionary<ConstFile, string> {
                { ConstFile.PreBuilder_EXE, PRE_BUILDER_APP + ".exe" },
                { ConstFile.WelroTor_EXE, WELROTOR_APP + ".exe" },
                { ConstFile.Updater_EXE, UPDATER_APP + ".exe" },
                { ConstFile.Updater_TMP_EXE, UPDATER_APP + ".tmp.exe" },
                { ConstFile.AppConfig_XML, "AppConfig.xml" },
                { ConstFile.SchemeConfig_XML, DEFAULT_SCHEMA_CONFIG_NAME + ".xml" },
                { ConstFile.Localization_JSON, "Localization.json" },
                { ConstFile.Install_LOG, "install.log" },
                { ConstFile.LogDatabase_DB, "ExpertLogs.db" },
                { ConstFile.Logs_ZIP, "Logs.zip" },
                { ConstFile.AccountInfo_CSV, "AccountInfo.csv" },
                { ConstFile.UserManual_PDF, "WelroTor4UserManual.pdf" },
                { ConstFile.Experts_INI, "experts.ini" },
                { ConstFile.LastProfile_INI, "lastprofile.ini" },
                { ConstFile.Mt5Common_INI, "common.ini" },
                { ConstFile.Services_INI, "services.ini" },
                { ConstFile.FcDllLog_TXT, "FcDllLog.txt" },
                { ConstFile.Origin_TXT, "origin.txt" },
                { ConstFile.SourceConfig_XML, "configSource.xml" },
                { ConstFile.ReceiverConfig_XML, "configReceiver.xml" },
                { ConstFile.MtSourceEA_EX4, $"{SOURCE_EA}.ex4" },
                { ConstFile.MtReceiverEA_EX4, $"{RECEIVER_EA}.ex4" },
                { ConstFile.MtSourceEA_EX5, $"{SOURCE_EA}.ex5" },
                { ConstFile.MtReceiverEA_EX5, $"{RECEIVER_EA}.ex5" },
                { ConstFile.AllSymbols_EX5, $"{ALL_SYMBOLS}.ex5" },
                { ConstFile.AllSymbols_CSV, $"{ALL_SYMBOLS}.csv" },
                { ConstFile.MtSourceEACpp_DLL, $"{SOURCE_EA}Lib.dll" },
                { ConstFile.MtReceiverEACpp_DLL, $"{RECEIVER_EA}Lib.dll" },
            };
        }

        #endregion

        #region Links

        /// <summary>
        /// Every ConstLink member has an entry. WebSite is the bare site root, and the others are
        /// full addresses whose query or fragment parts are stored as written.
        /// </summary>
        public static Dictionary<ConstLink, string> GetLink { get; private set; }
        private static void InitLinks()
        {
            GetLink = new Dictionary<ConstLink, string> {
                { ConstLink.WebSite, SITE_BASE_LINK },
                { ConstLink.Contacts, "https://vendor-site.example/contacts?utm_source=program&utm_medium=copier4&utm_campaign=program_copier4&utm_term=mainform_menucontactuslink" },
                { ConstLink.FileManual, "https://vendor-site.example/files/WelroTor4UserManual.pdf" },
                { ConstLink.Feedback, "https://vendor-site.example/contacts?utm_source=fc4&utm_medium=feedback_button&utm_campaign=feature_launch" },
                { ConstLink.BuildNumber, "https://vendor-site.example/BuildNumber" },
                { ConstLink.ApiUpdate, "https://vendor-site.example/api/update" },
                { ConstLink.WelroTor4, "https://vendor-site.example/products/fcopier4" },
                { ConstLink.ApiLicenseRegister, "https://vendor-site.example/api/license/register" },
                { ConstLink.ProblemsMailing, "https://vendor-site.example/api/Mailing/SendMessage" },
                { ConstLink.ApiTrialDate, "https://vendor-site.example/api/trial/check" },
                { ConstLink.ApiLicenseCheck, "https://vendor-site.example/api/license/check" },
                { ConstLink.ApiUpdateCheck, "https://vendor-site.example/api/update/check/fc4" },
                { ConstLink.ApiLogs, "https://vendor-site.example/api/logs" },
                { ConstLink.FaqGeneral, "https://vendor-site.example/help/faq#generalQuestions" },
                { ConstLink.FaqRegistration, "https://vendor-site.example/help/faq#installationRegistration" },
                { ConstLink.FaqUsage, "https://vendor-site.example/help/faq#usage" },
                { ConstLink.FaqTroubleshooting, "https://vendor-site.example/help/faq#troubleshooting" },
                { ConstLink.CtNotification, "https://id.ctrader.com/my/settings/notifications" },
            };
        }

        #endregion

        #region Others

        /// <summary>
        /// Three entries are full log file paths under ConstPath.Logs; LogTemplate is a line format
        /// whose braced placeholders are filled by the logging code that reads it.
        /// </summary>
        public static Dictionary<ConstPatterns, string> GetPattern { get; private set; }
        /// <summary>
        /// Maps each listed ProblemManagerType to a whole-number timer step between 1000 and 5000;
        /// indexing a value with no entry throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ProblemManagerType, int> GetDefaultTimerStep { get; private set; }
        private static void InitOthers()
        {
            GetPattern = new Dictionary<ConstPatterns, string> {
                { ConstPatterns.LogCopier, Path.Combine(GetPath[ConstPath.Logs], "copier-.log") },
                { ConstPatterns.LogPreBuilder, Path.Combine(GetPath[ConstPath.Logs], "pre-builder-.log") },
                { ConstPatterns.LogPreUpdater, Path.Combine(GetPath[ConstPath.Logs], "updater-.log") },
                { ConstPatterns.LogTemplate, "  {Timestamp:HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}" },
            };

            GetDefaultTimerStep = new Dictionary<ProblemManagerType, int> {
                { ProblemManagerType.AutoTradingDllEnabled, 1000 },
                { ProblemManagerType.TerminalLaunched, 5000 },
                { ProblemManagerType.ChartEa, 5000},
                { ProblemManagerType.EaVersion, 2000 },
                { ProblemManagerType.TerminalPath, 5000 },
                { ProblemManagerType.CopyingOrders, 2000 },
                { ProblemManagerType.MultipleEa, 1000 },
                { ProblemManagerType.Settings, 5000 },

            };
        }

        #endregion

        #region Paths

        /// <summary>
        /// Taken from the application's base directory, so each program resolves these paths
        /// relative to its own install location.
        /// </summary>
        public static string AppPath { get; private set; }

        public static Dictionary<ConstPath, string> GetPath { get; private set; }
        /// <summary>
        /// Reads GetFile, so InitFiles must have run first. LocalizationSave appends
        /// Linker.Backstep(4), which gives ..\..\..\..\ with the default separator. Path.Combine
        /// keeps those segments literally, so the path climbs four folders above AppPath only when
        /// the file system resolves it.
        /// </summary>
        private static void InitPaths()
        {
            AppPath = AppDomain.CurrentDomain.BaseDirectory;

            // Built in a local and assigned to GetPath only when complete, so a failing entry
            // leaves GetPath null. LocalizationLoad is the dotted name
            // Common.Localization.Localization.json rather than a path, and Registry is a registry
            // key. Mt4Profiles, Mt5Profiles and Mt5ConfigCommon are relative, for callers to join
            // to another root. Files and AppFiles hold the same folder.
            var paths = new Dictionary<ConstPath, string> {
                { ConstPath.WelroTorExe, Path.Combine(AppPath, GetFile[ConstFile.WelroTor_EXE]) },
                { ConstPath.AllConfigs, Path.Combine(AppPath, CONFIGS_DIR) },
                { ConstPath.AppConfig, Path.Combine(AppPath, CONFIGS_DIR, GetFile[ConstFile.AppConfig_XML]) },
                { ConstPath.DefaultSchemeConfig, Path.Combine(AppPath, CONFIGS_DIR, GetFile[ConstFile.SchemeConfig_XML]) },
                { ConstPath.AppFiles, Path.Combine(AppPath, FILES_DIR) },
                { ConstPath.LocalizationLoad, "Common.Localization." + GetFile[ConstFile.Localization_JSON] },
                { ConstPath.LocalizationSave, Path.Combine(AppPath, Linker.Backstep(4), "Common", "Common.Localization", GetFile[ConstFile.Localization_JSON]) },
                { ConstPath.Registry, "HKEY_LOCAL_MACHINE\\SOFTWARE\\WelroTor4" },
                { ConstPath.Templates, Path.Combine(AppPath, "Templates") },
                { ConstPath.Files, Path.Combine(AppPath, FILES_DIR) },
                { ConstPath.Logs, Path.Combine(AppPath, "Logs") },
                { ConstPath.CtLogs, Path.Combine(AppPath, "Logs", "CTraders") },
                { ConstPath.LogsTemp, Path.Combine(AppPath, "LogsTemp") },
                { ConstPath.FcDllLog, Path.Combine(AppPath, GetFile[ConstFile.FcDllLog_TXT]) },
                { ConstPath.InstallLog, Path.Combine(AppPath, GetFile[ConstFile.Install_LOG]) },
                { ConstPath.UpdateLog, Path.Combine(AppPath, "UpdateLogs") },
                { ConstPath.LogDatabase, Path.Combine(AppPath, GetFile[ConstFile.LogDatabase_DB]) },
                { ConstPath.Experts, Path.Combine(AppPath, GetFile[ConstFile.Experts_INI]) },
                { ConstPath.UserManual, Path.Combine(AppPath, "Documents", GetFile[ConstFile.UserManual_PDF]) },
                { ConstPath.AllSymbols, Path.Combine(AppPath, FILES_DIR, GetFile[ConstFile.AllSymbols_EX5]) },
                { ConstPath.AppData, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), WELROTOR, "AppLogs") },
                { ConstPath.MetaQuote, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MetaQuotes") },
                { ConstPath.CopierFolder, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), WELROTOR) },

                { ConstPath.Mt4Profiles, "profiles" },
                { ConstPath.Mt5Profiles, Path.Combine("MQL5", "Profiles", "Charts") },
                { ConstPath.Mt5ConfigCommon, Path.Combine("config", GetFile[ConstFile.Mt5Common_INI]) },

            };

            GetPath = paths;
        }
        #endregion

    }

    public static class Env
    {
        /// <summary>
        /// Null until SEP is first set; until then SEP reads as a backslash.
        /// </summary>
        private static char? _specificSeparator; //='\\'
        public static string NL => Environment.NewLine;
        /// <summary>
        /// The setter uses ??=, so only the first assignment takes effect and later ones are
        /// ignored. LocalizationSave is built in Const's static constructor, so setting SEP after
        /// Const is first used does not change that path.
        /// </summary>
        public static char SEP { get => _specificSeparator ?? '\\'; set => _specificSeparator ??= value; }
    }

    public static class Linker
    {
        /// <summary>
        /// Appends ".." plus Env.SEP once per step; for example, steps = 3 gives ..\..\..\ with the
        /// default separator. Zero or a negative count returns an empty string. Each step ends with
        /// the separator, so a name can be appended directly.
        /// </summary>
        public static string Backstep(int steps = 1)
        {
            var buffer = new System.Text.StringBuilder();
            for (var i = 0; i < steps; i++)
            {
                buffer.Append($"..{Env.SEP}");
            }

            return buffer.ToString();
        }
    }
}
