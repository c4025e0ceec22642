/*
 * Backs the update window. Install downloads the updater executable into the application folder
 * with a single WebClient and reports progress through bound properties. When the download
 * completes without cancellation or error, the file is renamed to a temporary name and started
 * with this process's id as its argument. Cancel aborts the download. "Don't show again" stores a
 * config flag, saves it and closes the window through ExitCommand.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using WelroTor.Lib;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Commands;
using WelroTor.Lib.UI.Commands.Base;

namespace Updater.Lib.UI.Windows.Update
{
    public class UpdateWindowViewModel : BaseViewModel, ILocalizationNode
    {
        #region Fields

        private RelayCommand _installCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand<Window> _dontShowAgainCommand;
        private RelayCommand<Window> _exitCommand;
        /// <summary>
        /// Created once in the constructor and shared by Install and Cancel, so Cancel affects only
        /// the download that Install started.
        /// </summary>
        private readonly WebClient _webClient;
        private string _description;
        private string _version;
        private string _priority;
        private Visibility _downloadPanelVisibility;
        private int _progress;
        private string _progressText;
        #endregion Fields

        #region Properties

        public RelayCommand InstallCommand => _installCommand ?? (_installCommand = new RelayCommand(_ =>
        {
            DownloadPanelVisibility = Visibility.Visible;
            var directory = Const.AppPath;
            Utils.CreateDirIfNotExist(directory);
            var url = $"{Const.GetLink[ConstLink.ApiUpdate]}/get/fc4/{_version}";
            _webClient.DownloadFileAsync(new System.Uri(url), Path.Combine(directory, Const.GetFile[ConstFile.Updater_EXE]));
        }));

        /// <summary>
        /// CancelAsync makes DownloadFileCompleted fire with Cancelled set, so no install follows.
        /// Hiding the panel returns the window to its initial state.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(_ =>
        {
            _webClient.CancelAsync();
            DownloadPanelVisibility = Visibility.Collapsed;
        }));

        /// <summary>
        /// Persists the flag before closing, so the setting is saved even though the window goes
        /// away immediately afterward.
        /// </summary>
        public RelayCommand<Window> DontShowAgainCommand => _dontShowAgainCommand ?? 
                                                            (_dontShowAgainCommand = new RelayCommand<Window>(window =>
                                                            {
                                                                var configurationService = Host.GetService<IConfigurationService>();
                                                                configurationService.AppConfig.DontShowUpdate = true;
                                                                configurationService.AppConfig.Serialize();
                                                                ExitCommand.Execute(new[] {window});
                                                            }));

        /// <summary>
        /// Wraps the window in an array because the shared close command takes its argument that
        /// way.
        /// </summary>
        public RelayCommand<Window> ExitCommand => _exitCommand ?? (_exitCommand = new RelayCommand<Window>(window =>
        {
            SharedCommands.WindowCloseCommand.Execute(new []{window});
        }));

        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        public string Version
        {
            get => _version;
            set => Set(ref _version, value);
        }

        public string Priority
        {
            get => _priority;
            set => Set(ref _priority, value);
        }

        public Visibility DownloadPanelVisibility
        {
            get => _downloadPanelVisibility;
            set => Set(ref _downloadPanelVisibility, value);
        }

        public int Progress
        {
            get => _progress;
            set => Set(ref _progress, value);
        }

        public string ProgressText
        {
            get => _progressText;
            set => Set(ref _progressText, value);
        }

        public static LocalizationItem Download = new LocalizationItem("Download", nameof(Download));

        public class UpdatePriorityL : LocalizationNode
        {
            public static LocalizationItem Major = new LocalizationItem("Major", nameof(Major));
            public static LocalizationItem Minor = new LocalizationItem("Minor", nameof(Minor));
            public static LocalizationItem CriticalMinor = new LocalizationItem("Critical", nameof(CriticalMinor));
            public static LocalizationItem Unknown = new LocalizationItem("Unknown", nameof(Unknown));
        }
        #endregion Properties

        public UpdateWindowViewModel(FileVersion ver, UpdatePriority priority, string description)
        {
            // The download panel stays hidden until Install is pressed.
            DownloadPanelVisibility = Visibility.Collapsed;
            Version = ver.ToString();
            // Any priority other than Major, Minor or CriticalMinor falls through to Unknown. The
            // chosen item is cast to a string once here.
            Priority = (string)(priority == UpdatePriority.Major
                ? UpdatePriorityL.Major
                : priority == UpdatePriority.Minor
                    ? UpdatePriorityL.Minor
                    : priority == UpdatePriority.CriticalMinor
                        ? UpdatePriorityL.CriticalMinor
                        : UpdatePriorityL.Unknown);
            Description = description;
            // Both handlers are attached before any command can start a download, so no progress
            // or completion event is missed.
            _webClient = new WebClient();
            _webClient.DownloadProgressChanged += DownloadProgressChanged;
            _webClient.DownloadFileCompleted += DownloadFileCompleted;
        }

        #region Methods

        private void DownloadProgressChanged(object s, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100. At 42 the text is the Download item followed
            // by "42%".
            Progress = e.ProgressPercentage;
            ProgressText = $"{Download} {Progress}%";
        }

        private void DownloadFileCompleted(object s, AsyncCompletedEventArgs e)
        {
            // Logged for every completion, including cancelled and failed ones, before those cases
            // are filtered out.
            Logger.Info(LoggerTag.FC_Update, "Download file completed");
            if (e.Cancelled) return;
            if (e.Error != null)
            {
                Logger.Error(LoggerTag.FC_Update, e.Error, "An error occured where file download");
                return;
            }
            InstallUpdate();
        }

        /// <summary>
        /// Renames the download before starting it, so the running updater never occupies the
        /// Updater_EXE path that the next download writes to. UpdateCleaner later deletes the
        /// temporary copy.
        /// </summary>
        private void InstallUpdate()
        {
            var readyFile = Path.Combine(Const.AppPath, Const.GetFile[ConstFile.Updater_EXE]);
            var readyFileNewName = Path.Combine(Const.AppPath, Const.GetFile[ConstFile.Updater_TMP_EXE]);
            try
            {
                // File.Move throws if the destination exists, so a leftover temporary file from an
                // earlier run is removed first.
                if (File.Exists(readyFileNewName)) File.Delete(readyFileNewName);
                File.Move(readyFile, readyFileNewName);
                // The current process id, for example 4242, is passed as the argument "4242".
                var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = readyFileNewName,
                        Arguments = Process.GetCurrentProcess().Id.ToString()
                    }
                };
                process.Start();
            }
            catch (System.Exception ex)
            {
                Logger.Error(LoggerTag.FC_Update, ex, "Update failed");
                // Moves the file back only when the rename happened and the original path is free,
                // which restores the downloaded file to its Updater_EXE name.
                if (File.Exists(readyFileNewName) && !File.Exists(readyFile))
                {
                    File.Move(readyFileNewName, readyFile);
                }
            }
        }
        #endregion Methods
    }
}
