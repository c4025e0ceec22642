/*
 * View model of a MetaTrader terminal that watches it for problems. InitProblemManager disposes
 * any old manager. When the terminal's folder exists, it builds a source or receiver manager by EA
 * type, subscribes to its status and starts timed checks. Status changes drive the notification
 * panel and expert status. The fix command runs the manager's fix under a cancellation source that
 * DeleteTerminal cancels. The settings dialog works against a clone of the expert data, restores
 * it on cancel, and rebuilds the manager on save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Dependency.MtProblems;
using Common.Dependency.Settings;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using MetaTrader.Lib.Services.Problems;
using MetaTrader.Lib.Services.Problems.Settings;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;
using MtTabs = MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs;
using WtTabs = WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;

namespace MetaTrader.Lib.UI.Controls.Terminal
{
    public class MtTerminalViewModel : TerminalViewModel, IMtTerminalViewModel, ILocalizationChangeEventSupport
    {
        /// <summary>
        /// Created lazily on the first read of FixProblemsCommand and reused afterwards.
        /// </summary>
        private RelayCommand _fixProblemsCommand;
        /// <summary>
        /// Replaced on every fix run, so DeleteTerminal can cancel only the most recent run.
        /// </summary>
        private CancellationTokenSource _problemManagerFixCancellation;
        
        public class MtNotification : Notification
        {
            public class Button : LocalizationNode
            {
                public static LocalizationItem Error = new LocalizationItem("Fix Problem", nameof(Error));
            }
        }

        public RelayCommand FixProblemsCommand => _fixProblemsCommand ??
                                                  (_fixProblemsCommand = new RelayCommand(_ =>
                                                  {
                                                      // FixProblemAsync is async void, so the command
                                                      // returns at once and cannot await the fix or
                                                      // observe its failure.
                                                      FixProblemAsync();
                                                  }));

        public IMultipleProblemManager ProblemManager { get; set; }

        /// <summary>
        /// The shared tabs with the MetaTrader view models, the receiver-only tabs for a receiver,
        /// emergency stop and event sounds (receiver) for MT4 only, as those tabs and their sound
        /// paths take only MT4, and the problem settings when there is a problem manager.
        /// </summary>
        public override List<Type> SettingTabs(List<Type> commonTabs)
        {
            var isReceiver = Type == RoleType.Receiver;
            var isMt4 = ExpertData.TradingPlatform == TradingPlatform.Mt4Terminal;
            var tabs = new List<Type>
            {
                typeof(MtTabs.GeneralSettings.MtGeneralSettings), typeof(MtTabs.LotRisk.MtLotRisk),
                typeof(MtTabs.FilteringOrders.MtFilteringOrders), typeof(WtTabs.Comments.Comments),
                typeof(MtTabs.AdvancedSettings.MtAdvancedSettings)
            };
            // Example: an MT4 receiver with a problem manager gets 5 shared, 3 receiver, emergency
            // stop, event sounds and problems tabs, 11 in all. An MT5 source without one gets only
            // the 5 shared tabs.
            if (isReceiver)
                tabs.AddRange(new[] { typeof(WtTabs.PriceAdjustments.PriceAdjustments), typeof(WtTabs.ReverseMode.ReverseMode), typeof(WtTabs.StopLossTakeProfit.StopLossTakeProfit) });
            if (isMt4)
                tabs.Add(typeof(MtTabs.EmergencyStop.EmergencyStop));
            if (isMt4 && isReceiver)
                tabs.Add(typeof(MtTabs.EventSounds.EventSounds));
            // The problem settings show the terminal's problem manager, which a terminal has only
            // with an existing folder (a new one gets it when the builder adds it).
            if (ProblemManager != null)
                tabs.Add(typeof(MtTabs.Problems.Problems));
            return tabs;
        }

        public MtTerminalViewModel(IExpertData expert, Func<RoleType, IEnumerable<ITerminalViewModel>> getTerminalsByType, bool showSettings = false)
            : base(expert, getTerminalsByType, showSettings)
        {
            // Sets up the problem manager as soon as the view model exists.
            Init();
        }

        public override void Init()
        {
            InitProblemManager();
        }

        public override void UpdateIcon()
        {
            // Nothing changes when there is no path or the folder is gone; the previous icon
            // stays.
            if (ExpertData != null && !string.IsNullOrEmpty(ExpertData.MtPath) && Directory.Exists(ExpertData.MtPath))
            {
                // Takes the first .ico file in the top folder, or null when there is none.
                ExpertData.IconPath = Directory
                    .GetFiles(ExpertData.MtPath, "*.ico", SearchOption.TopDirectoryOnly)
                    .FirstOrDefault();

                if (!string.IsNullOrEmpty(ExpertData.IconPath) && File.Exists(ExpertData.IconPath))
                    try
                    {
                        // A load failure is swallowed below, leaving the previous ExpertIcon in
                        // place.
                        ExpertIcon = new BitmapImage(new Uri(ExpertData.IconPath, UriKind.Absolute));
                        // Freezing makes the bitmap read-only, which lets WPF use it from threads
                        // other than the one that created it.
                        ExpertIcon.Freeze();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
            }
        }

        public void InitProblemManager()
        {
            if (ProblemManager != null)
            {
                // Unsubscribes before disposing so the old manager can no longer reach this view
                // model's handler.
                ProblemManager.StatusChanged -= ProblemManager_StatusChanged;
                ProblemManager.Dispose();
                ProblemManager = null;
            }

            // Without an existing folder, ProblemManager stays null. The problems tab is then
            // hidden and the fix and delete steps skip it.
            if (string.IsNullOrEmpty(ExpertData?.MtPath) || !Directory.Exists(ExpertData.MtPath)) return;

            // EA types other than MtSource and MtReceiver get no manager.
            ProblemManager = ExpertData.EaType == EaType.MtSource
                ? new SourceProblemManager(ExpertData)
                    .InitHelpers(GetGuidTerminal).Build()
                : ExpertData.EaType == EaType.MtReceiver
                    ? new ReceiverProblemManager(ExpertData)
                        .InitHelpers(GetGuidTerminal).Build()
                    : (IMultipleProblemManager)null;

            if (ProblemManager == null) return;

            // Subscribes before timed checking starts, so status changes raised by the checks
            // reach the handler.
            ProblemManager.StatusChanged += ProblemManager_StatusChanged;
            ProblemManager.StartCheckingByTime();
        }

        protected virtual async void FixProblemAsync()
        {
            // Does nothing when there is no problem manager.
            if (ProblemManager == null) return;
            _problemManagerFixCancellation = new CancellationTokenSource();
            await ProblemManager.FixProblemAsync(_problemManagerFixCancellation.Token);
        }

        public override void DeleteTerminal(bool saveScheme = true)
        {
            // Cancels any running fix and stops the timed checks before disposing the manager,
            // then runs the base deletion.
            _problemManagerFixCancellation?.Cancel();
            ProblemManager?.StopCheckingByTime();
            ProblemManager?.Dispose();
            base.DeleteTerminal(saveScheme);
        }

        protected virtual void ProblemManager_StatusChanged(StatusType status)
        {
            UpdateView(() =>
            {
                // Reads ProblemManager.Status rather than the status argument.
                switch (ProblemManager.Status)
                {
                    case StatusType.Unknown:
                        NotificationPanelVisibility = Visibility.Collapsed;
                        NotificationFirstPartText = NotificationSecondPartText = string.Empty;
                        StatusExpert = StatusExpertType.Ok;
                        break;
                    case StatusType.SettingsProblem:
                        NotificationFirstPartText = (string)Notification.FirstPart.Error;
                        NotificationSecondPartText = ProblemManager.Message;
                        StatusExpert = StatusExpertType.Error;
                        NotificationPanelVisibility = Visibility.Visible;
                        // Settings problems show the message but hide the fix button.
                        IsFixVisible = false;
                        break;
                    case StatusType.Problem:
                        NotificationFirstPartText = (string)Notification.FirstPart.Error;
                        NotificationSecondPartText = ProblemManager.Message;
                        NotificationBtnText = (string)MtNotification.Button.Error;
                        StatusExpert = StatusExpertType.Error;
                        IsFixVisible = true;
                        NotificationPanelVisibility = Visibility.Visible;
                        // When any current problem is of the Settings type, the FixAllErrors
                        // navigation button is also signalled.
                        if (ProblemManager.CurrentProblems.Any(p => p.Type == ProblemManagerType.Settings)) OnNavButtonEnableChanged(NavButtonType.FixAllErrors);
                        break;
                    default:
                        NotificationPanelVisibility = Visibility.Collapsed;
                        break;
                }

                // Flipping IsActive twice leaves its value unchanged; only the setter's side
                // effects remain.
                IsActive = !IsActive;
                IsActive = !IsActive;
            });
        }

        public override bool ShowSettingsAndFillData()
        {
            // SettingsIsOpened stays true while the dialog is open and is reset once it closes,
            // whatever the result.
            SettingsIsOpened = true;
            if (!IsSelected) IsSelected = true;

            // Snapshot taken before the dialog can edit ExpertData, so a cancel can restore it.
            var expertClone = ExpertData.Clone();
            var settingsManager = ProblemManager?.ProblemManagers.OfType<SettingsManager>().FirstOrDefault();

            // Disables the settings checker while the user edits. It is re-enabled on cancel; on
            // save the whole manager is rebuilt instead.
            if (settingsManager != null)
                settingsManager.IsEnabled = false;

            var settingsWindow = Host.GetService<ISettingsWindow>();
            settingsWindow.Init(this);

            var result = ModalWindow.ShowDialog((System.Windows.Controls.UserControl)settingsWindow);
            if (!result)
            {
                // Hands back a clone of the snapshot, so the snapshot itself is never shared.
                ExpertData = expertClone?.Clone();

                if (settingsManager != null)
                    settingsManager.IsEnabled = true;
            }
            else
            {
                UpdateInfo();

                // Rebuilds the manager from the saved data, disposing the one whose settings
                // checker was disabled.
                InitProblemManager();

                _problemManagerFixCancellation = new CancellationTokenSource();
                // Starts the new manager's settings fix at once under a fresh token, without
                // awaiting it.
                ProblemManager?.ProblemManagers.OfType<SettingsManager>().FirstOrDefault()?.FixProblemAsync(_problemManagerFixCancellation.Token);
            }

            SettingsIsOpened = false;
            return result;
        }

        /// <summary>
        /// Finds the terminal of the given role whose SpecialHash matches path: the MtPath for
        /// MetaTrader, the Guid for cTrader. Returns Guid.Empty when none matches.
        /// </summary>
        public Guid GetGuidTerminal(RoleType type, string path) =>
            GetTerminalsByType(type)
                .FirstOrDefault(r =>
                {
                    switch (r.Platform)
                    {
                        // path is compared with a SpecialHash value, so callers must pass an
                        // already hashed value.
                        case PlatformType.MetaTrader: return WelroTor.Lib.Utils.SpecialHash(r.ExpertData.MtPath).Equals(path);
                        case PlatformType.CTrader: return WelroTor.Lib.Utils.SpecialHash(r.ExpertData.Guid.ToString()).Equals(path);
                        default: return false;
                    }
                })?.ExpertData.Guid ?? Guid.Empty;

        public void LocalizationChangeHandler()
        {
            // Lets the problem manager re-localize its messages after a language change.
            ProblemManager?.ChangeLanguage();
        }

        public void AttachLocalizationEvent()
        {
            // Each call adds another subscription, so attaching twice runs the handler twice until
            // detached once per attach.
            LocalizationResource.LocalizationChanged += LocalizationChangeHandler;
        }

        public void DetachLocalizationEvent()
        {
            LocalizationResource.LocalizationChanged -= LocalizationChangeHandler;
        }
    }
}
