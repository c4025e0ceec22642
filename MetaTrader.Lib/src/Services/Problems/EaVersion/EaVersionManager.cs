/*
 * Keeps the copier EA and its dll inside a terminal in step with a pair of reference files, set
 * through WithExpert and WithDll before the timer fires. CheckProblem resolves up to three target
 * locations for each file: the terminal's own Experts or experts/libraries folder, the MQL folder
 * found by MtUtils, and the MQL folder under the terminal's roaming path. It compares each copy
 * with its reference by hash. FixAsync overwrites the copies in folders that exist and then runs
 * the same check again, so the status shows what the copy achieved. Locations that cannot be
 * resolved come back as empty strings and are skipped by both the check and the fix.
 */
using System.IO;
using System.Timers;
using Common.Constants;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using WelroTor.Lib;

namespace MetaTrader.Lib.Services.Problems.EaVersion
{
    /// <summary>
    /// Проверяет, что файлы WelroTor EA и dll в папках терминала совпадают с актуальными
    /// </summary>
    public sealed class EaVersionManager : ProblemManager, ILocalizationNode
    {
        private EaType _type;

        public static LocalizationItem ErrorMessage =
            new LocalizationItem("Problem with EA version or dll", "ErrorMessage");
       
        
        
        public static LocalizationItem Label = new LocalizationItem("Copier Expert Advisor Version", "Label");

        public static LocalizationItem Info = new LocalizationItem(
            "The option confirms if all the necessary WelroTor EA and DLL files are actual and accurate. Outdated or incorrect files can lead to errors and impact the EA's performance.\n\n" +
            "The EA Copier feature automatically replaces outdated or incorrect files, ensuring the proper operation of the EA and preventing trading errors caused by file issues.\n\n" +
            "A terminal restart is required.",
            "Info"
        );

        /// <summary>
        /// The interval is in milliseconds: a configured 30 seconds becomes 30000, and null falls
        /// back to the per-type default from Const.
        /// </summary>
        public EaVersionManager(string mtFolder, TradingPlatform platform, bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.EaVersion]
        )
        {
            Type = ProblemManagerType.EaVersion;
            Message = ErrorMessage;
            Name = Label;
            MtPath = mtFolder;
            Platform = platform;
            // Marks this check as one whose fix needs a terminal restart, which the Info text also
            // tells the user.
            ShouldRestart = true;
        }

        /// <summary>
        /// The expert type is stored but not used by the check or the fix.
        /// </summary>
        public EaVersionManager WithExpertType(EaType type)
        {
            _type = type;
            return this;
        }
        
        public override void ChangeLanguage()
        {
            Name = Label;
            Message = ErrorMessage;
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            // Fails at once if the reference EA or dll is missing; these are the sources every
            // terminal copy is compared with.
            var isCorrectInfo = File.Exists(_dll) && File.Exists(_expert) && !string.IsNullOrEmpty(MtPath) && CheckEaFolders() && CheckDllFolders();
            // Because && short-circuits, the folder checks run only after MtPath is known to be
            // non-empty, so the location properties never pass a null MtPath to Path.Combine,
            // which would throw.
            ChangeStatus(isCorrectInfo ? StatusType.Ok : StatusType.Error);
        }

        private bool CheckEaFolders()
        {
            // The same three-location walk is used for the EA and for the dll, and the first
            // failing location stops the check.
            return CheckFolders(
                EaInExpertsFolder,
                EaInMqlExpertsFolder,
                EaInRoamingMql4ExpertsFolder
            );
        }

        private bool CheckDllFolders()
        {
            return CheckFolders(
                DllInExpertsFolder,
                DllInMql4LibrariesFolder,
                DllInRoamingMql4LibrariesFolder
            );
        }

        /// <summary>
        /// Empty paths are skipped, as they mean the folder location could not be resolved for this
        /// terminal.
        /// </summary>
        private bool CheckFolders(string experts, string mql, string roaming)
        {
            // Example: if the roaming path cannot be resolved, roaming is empty and is skipped, so
            // the result depends only on the other two locations.
            if (!string.IsNullOrWhiteSpace(experts) && !IsFileExistAndCorrect_OrDirectoryNotExist(experts))
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(mql) && !IsFileExistAndCorrect_OrDirectoryNotExist(mql))
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(roaming) && !IsFileExistAndCorrect_OrDirectoryNotExist(roaming))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing file is acceptable only when its folder is also missing; a folder without the
        /// file is a problem.
        /// </summary>
        private bool IsFileExistAndCorrect_OrDirectoryNotExist(string file)
        {
            // Blank paths are already filtered out by CheckFolders, so this guard only matters for
            // an empty string passed in directly.
            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            if (!File.Exists(file))
            {
                // Example: if the terminal has no Experts folder, this returns true and there is
                // nothing to compare; if the folder exists but the EA file is missing, it returns
                // false.
                return !Utils.IsDirectoryExistByFilePath(file);
            }

            return IsVersionOfFileCorrect(file);
        }

        /// <summary>
        /// Copies are compared by hash against the reference files; an unknown extension is always
        /// treated as incorrect.
        /// </summary>
        private bool IsVersionOfFileCorrect(string file)
        {
            // Path.GetExtension keeps the leading dot and the result is lower-cased, so ".EX4" and
            // ".ex4" take the same branch.
            switch (Path.GetExtension(file).ToLower())
            {
                case ".ex4":
                case ".ex5":
                    // Both EA extensions are compared with the same reference file, _expert,
                    // whichever platform the terminal belongs to.
                    return Utils.AllFilesEqualByHash(new[] {file, _expert});
                case ".dll":
                    return Utils.AllFilesEqualByHash(new[] {file, _dll});
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true only if both copy steps finished; the status is refreshed afterwards either
        /// way, so a partial copy still shows its real state.
        /// </summary>
        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                Logger.Info(LoggerTag.MT_EaVersionProblems, "EaVersionProblemManager try to fix problem");

                var copied = false;

                // Both reference files must exist before anything is copied, so the fix never
                // replaces only half of the pair because one source is missing.
                if (File.Exists(_expert) && File.Exists(_dll))
                {
                    if (!string.IsNullOrEmpty(MtPath))
                    {
                        try
                        {
                            // The EA is copied before the dll; if an EA copy throws, the dll is
                            // not copied, and copied stays false.
                            CopyEaFiles();
                            CopyDllFiles();
                            copied = true;
                        }
                        catch (System.Exception e)
                        {
                            Logger.Error(LoggerTag.MT_EaVersionProblems, e, "Copy dll or ea error");
                        }
                    }
                    else
                    {
                        Logger.Info(LoggerTag.MT_EaVersionProblems, "Mt folder is not specified");
                    }
                }
                else
                {
                    Logger.Info(LoggerTag.MT_EaVersionProblems, "Some source files are missing");
                }

                // The check ignores its sender and event arguments, so passing nulls here is
                // harmless.
                CheckProblem(null, null);

                return copied;
            });
        }

        private void CopyEaFiles()
        {
            CopyFileIfFolderExists(
                EaInExpertsFolder,
                EaInMqlExpertsFolder,
                EaInRoamingMql4ExpertsFolder
            );
        }

        private void CopyDllFiles()
        {
            CopyFileIfFolderExists(
                DllInExpertsFolder,
                DllInMql4LibrariesFolder,
                DllInRoamingMql4LibrariesFolder
            );
        }

        /// <summary>
        /// Files are copied only into folders that already exist; no folder is created, matching
        /// the check that ignores missing folders.
        /// </summary>
        private void CopyFileIfFolderExists(params string[] files)
        {
            foreach (var file in files)
            {
                if (!Utils.IsDirectoryExistByFilePath(file))
                {
                    continue;
                }

                // Unlike IsVersionOfFileCorrect, this match strips the dot before comparing. A
                // path with any other extension is skipped without a copy or a log entry.
                switch (Path.GetExtension(file).Replace(".", string.Empty).ToLower())
                {
                    case "ex4":
                        Logger.Info(LoggerTag.MT_EaVersionProblems, $"Copy mt4 expert {_expert} to {file}");
                        // Overwrite is true, so an existing outdated copy is replaced instead of
                        // making File.Copy throw.
                        File.Copy(_expert, file, true);
                        break;
                    case "ex5":
                        Logger.Info(LoggerTag.MT_EaVersionProblems, $"Copy mt5 expert {_expert} to {file}");
                        File.Copy(_expert, file, true);
                        break;
                    case "dll":
                        Logger.Info(LoggerTag.MT_EaVersionProblems, $"Copy dll {_dll} to {file}");
                        File.Copy(_dll, file, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Target copies take the reference file's name, so a reference named X.dll is expected as
        /// X.dll in every library folder.
        /// </summary>
        private string DllFileName => Path.GetFileName(_dll);

        /// <summary>
        /// Unlike the other locations, this one always yields a path, built even when MtPath is
        /// empty.
        /// </summary>
        private string DllInExpertsFolder => DllInFolder(Path.Combine(MtPath, "experts/libraries"));

        private string DllInMql4LibrariesFolder
        {
            get
            {
                // An empty result means no MQL folder was found; the empty string is passed on so
                // that CheckFolders and the copy step skip this location.
                var mql4Path = MtUtils.GetMQLFolderPath(MtPath);

                if (string.IsNullOrWhiteSpace(mql4Path))
                {
                    return string.Empty;
                }

                return DllInFolder(Path.Combine(mql4Path, "Libraries"));
            }
        }

        private string DllInRoamingMql4LibrariesFolder
        {
            get
            {
                // The roaming lookup needs two steps: the terminal's roaming folder first, then
                // its MQL folder. A failure at either step yields an empty path.
                var roaming = MtUtils.GetTerminalPathInRoamingFolder(MtPath);
                
                if (string.IsNullOrWhiteSpace(roaming))
                {
                    return string.Empty;
                }
                
                var mql4Path = MtUtils.GetMQLFolderPath(roaming);
                
                if (string.IsNullOrWhiteSpace(mql4Path))
                {
                    return string.Empty;
                }
                
                return DllInFolder(Path.Combine(mql4Path, "Libraries"));
            }
        }

        /// <summary>
        /// Path of the reference dll that every library copy is hashed against and copied from; it
        /// is set by WithDll.
        /// </summary>
        private string _dll;

        public EaVersionManager WithDll(string dll)
        {
            _dll = dll;
            return this;
        }
        
        /// <summary>
        /// Only the file name of the reference is kept; its source folder plays no part in the
        /// target path.
        /// </summary>
        private string DllInFolder(string folder)
        {
            return Path.Combine(folder, DllFileName);
        }

        private string ExpertFileName => Path.GetFileName(_expert);

        /// <summary>
        /// Like DllInExpertsFolder, this always yields a path. Example: MtPath C:\T and reference
        /// X.ex4 give C:\T\Experts\X.ex4.
        /// </summary>
        private string EaInExpertsFolder => EaInFolder(Path.Combine(MtPath, "Experts"));

        private string EaInMqlExpertsFolder
        {
            get
            {
                // This uses the same MQL lookup as the dll location, so the EA and the dll are
                // both checked in the same MQL folder.
                var mql4Path = MtUtils.GetMQLFolderPath(MtPath);

                if (string.IsNullOrWhiteSpace(mql4Path))
                {
                    return string.Empty;
                }

                return EaInFolder(Path.Combine(mql4Path, "Experts"));
            }
        }

        private string EaInRoamingMql4ExpertsFolder
        {
            get
            {
                var roaming = MtUtils.GetTerminalPathInRoamingFolder(MtPath);

                if (string.IsNullOrWhiteSpace(roaming))
                {
                    return string.Empty;
                }

                var mql4Path = MtUtils.GetMQLFolderPath(roaming);

                if (string.IsNullOrWhiteSpace(mql4Path))
                {
                    return string.Empty;
                }

                return EaInFolder(Path.Combine(mql4Path, "Experts"));
            }
        }

        /// <summary>
        /// Path of the reference EA binary; it supplies both the hash compared against .ex4 and
        /// .ex5 copies and the source for copying them.
        /// </summary>
        private string _expert;

        public EaVersionManager WithExpert(string expert)
        {
            _expert = expert;
            return this;
        }

        /// <summary>
        /// Shared by all three EA locations, so every copy must carry exactly the reference EA's
        /// file name.
        /// </summary>
        private string EaInFolder(string folder)
        {
            return Path.Combine(folder, ExpertFileName);
        }
    }
}
