/*
 * The check runs on the base timer and passes only if every key appears as "key=1" inside the
 * section. The fix rewrites the file and then runs the check again, so its result is the status
 * afterwards. On MT4, WithExpertIni must be called before the first check, because ConfigPath
 * combines _expertIni into the path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using Common.Constants;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib;

namespace MetaTrader.Lib.Services.Problems.AutoTradingDllEnabled
{
    /// <summary>
    /// Checks that AutoTrading ("Enabled") and DLL imports ("AllowDllImport") are switched on in
    /// the [Experts] section of the terminal's config: the expert ini under MT4's config folder,
    /// common.ini for MT5. The fix writes both as 1; the terminal reads them when it starts.
    /// </summary>
    public sealed class AutoTradingDllEnabledManager : ProblemManager, ILocalizationNode
    {
        private const string SECTION = "[Experts]";
        private static readonly string[] Keys = { "Enabled", "AllowDllImport" };

        public static LocalizationItem ErrorMessage = new LocalizationItem("AutoTrading or DLL imports are disabled", "ErrorMessage");
        public static LocalizationItem Label = new LocalizationItem("AutoTrading and DLL Imports", "Label");

        public static LocalizationItem Info = new LocalizationItem(
            "This option checks that AutoTrading and DLL imports are allowed in the trading terminal, because the Copier Expert Advisor needs both.\n\n" +
            "To fix the issue, the program allows both in the terminal settings.\n\n" +
            "A terminal restart is required.",
            "Info"
        );

        private string _expertIni;

        /// <summary>
        /// A given value is in seconds and is converted to milliseconds, so 30 gives 30000; null
        /// uses the default step for this type.
        /// </summary>
        public AutoTradingDllEnabledManager(string mtPath, TradingPlatform platform, EaType eaType, bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.AutoTradingDllEnabled]
        )
        {
            Type = ProblemManagerType.AutoTradingDllEnabled;
            Message = ErrorMessage;
            Name = Label;
            MtPath = mtPath;
            Platform = platform;
            ShouldRestart = true;
        }

        public AutoTradingDllEnabledManager WithExpertIni(string expertIni)
        {
            _expertIni = expertIni;
            return this;
        }

        /// <summary>
        /// Re-assigns Name and Message from the same static items the constructor uses.
        /// </summary>
        public override void ChangeLanguage()
        {
            Name = Label;
            Message = ErrorMessage;
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            // A missing file reads as no lines, so the status becomes Error.
            var lines = File.Exists(ConfigPath) ? File.ReadAllLines(ConfigPath) : new string[0];
            // The match is exact on trimmed lines: "Enabled=0" or "Enabled = 1" does not count as
            // "Enabled=1".
            ChangeStatus(Keys.All(key => ExpertsSection(lines).Contains(key + "=1")) ? StatusType.Ok : StatusType.Error);
        }

        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                var path = ConfigPath;
                var lines = new string[0];
                // The terminal keeps its config in UTF-16; an existing file keeps its own encoding.
                Encoding encoding = Encoding.Unicode;
                if (File.Exists(path))
                {
                    // Encoding is detected from a byte order mark, and a file without a BOM is
                    // read as UTF-8.
                    using (var reader = new StreamReader(path, new UTF8Encoding(false), true))
                    {
                        lines = reader.ReadToEnd().Split(Env.NL);
                        // CurrentEncoding is read after ReadToEnd, because BOM detection happens
                        // on the first read.
                        encoding = reader.CurrentEncoding;
                    }
                }

                // The section's old values are dropped and both keys written as 1 under its header.
                var result = new List<string>();
                var inSection = false;
                foreach (var line in lines)
                {
                    // Every header line updates inSection, and the header itself is always kept.
                    if (line.TrimStart().StartsWith("[")) inSection = line.Trim() == SECTION;
                    // Existing key lines in the section are dropped whatever their value.
                    if (inSection && Keys.Any(key => line.Trim().StartsWith(key + "="))) continue;
                    result.Add(line);
                    // Example: "[Experts]", "Enabled=0", "Foo=1" becomes "[Experts]", "Enabled=1",
                    // "AllowDllImport=1", "Foo=1".
                    if (line.Trim() == SECTION) result.AddRange(Keys.Select(key => key + "=1"));
                }

                // For a new or empty file, or one without the section, the header and both keys
                // are appended at the end.
                if (!result.Any(line => line.Trim() == SECTION))
                {
                    result.Add(SECTION);
                    result.AddRange(Keys.Select(key => key + "=1"));
                }

                // Creates the folder in case the file did not exist.
                Utils.CreateDirByFilePath(path);
                File.WriteAllText(path, string.Join(Env.NL, result), encoding);
                // Runs the check again so that Status reflects the written file.
                CheckProblem(null, null);
                return Status == StatusType.Ok;
            });
        }

        /// <summary>
        /// The config of the data folder the terminal uses: the roaming one when there is one.
        /// </summary>
        private string ConfigPath
        {
            get
            {
                var roaming = MtUtils.GetTerminalPathInRoamingFolder(MtPath);
                // An empty or null roaming path falls back to the terminal's own folder.
                var dataFolder = string.IsNullOrEmpty(roaming) ? MtPath : roaming;
                return Platform == TradingPlatform.Mt5Terminal
                    ? Path.Combine(dataFolder, Const.GetPath[ConstPath.Mt5ConfigCommon])
                    : Path.Combine(dataFolder, "config", _expertIni);
            }
        }

        /// <summary>
        /// Covers the trimmed lines after the first "[Experts]" header, up to the next header; with
        /// no header it is empty.
        /// </summary>
        private static IEnumerable<string> ExpertsSection(string[] lines) =>
            lines.SkipWhile(l => l.Trim() != SECTION).Skip(1).TakeWhile(l => !l.TrimStart().StartsWith("[")).Select(l => l.Trim());
    }
}
