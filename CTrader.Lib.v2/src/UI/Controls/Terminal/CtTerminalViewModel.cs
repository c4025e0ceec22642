/*
 * Drives one trading terminal connection from the UI. It picks a source or receiver interactor by
 * role, starts and stops it, and shows its status and errors through notification text, colors and
 * the start/stop button. Start and Stop coordinate through the _inStart and _inStop flags and a
 * per-start cancellation source, so a stop or settings change arriving mid-start waits for that
 * start to end. Refreshed tokens are written back to the expert data and the saved scheme, and
 * template application keeps the account credentials.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Dependency.Data;
using Common.Dependency.Settings;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using CTrader.Api.v2;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Interaction.Receiver;
using CTrader.Lib.v2.Interaction.Source;
using CTrader.Lib.v2.Session;
using CTrader.Lib.v2.Trading;
using CTrader.Lib.v2.UI.Windows.Settings;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.CTrader;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;

namespace CTrader.Lib.v2.UI.Controls.Terminal
{
  public abstract class CtTerminalViewModel : TerminalViewModel, ICtTerminalViewModel,
    ILocalizationChangeEventSupport, ILocalizationNode
  {
    private RelayCommand _startStopButtonClickCommand;
    private readonly IConfigurationService _cfgService;

    /// <summary>
    /// Created on first access. Disconnected queues Start on the dispatcher; Connected and Wait
    /// both stop, so pressing during a pending start cancels it; other states do nothing.
    /// </summary>
    public RelayCommand StartStopButtonClickCommand
    {
      get
      {
        return _startStopButtonClickCommand ?? (_startStopButtonClickCommand = new RelayCommand(_ =>
        {
          switch (ConnectionState)
          {
            case StatusType.Disconnected:
              Host.Dispatcher.BeginInvoke(async () =>
              {
                return await Start();
              });
              break;
            case StatusType.Connected:
            case StatusType.Wait:
              Stop();
              break;
          }
        }));
      }
    }

    protected ICtBaseExpertData CtBaseData => ExpertData as ICtBaseExpertData;

    public BaseInteractor BaseInteractor { get; set; }

    protected CtTerminalViewModel(ICtBaseExpertData expert, Func<RoleType, IEnumerable<ITerminalViewModel>> getTerminalsByType, bool showSettings = false) 
      : base(expert as ExpertData, getTerminalsByType, showSettings)
    {
      // Must be set before Init, which wires OnRefreshTokens, and that handler writes through this
      // service.
      _cfgService = Host.GetService<IConfigurationService>();
      Init();
    }

    protected override void InitDefaultPropertiesValue()
    {
      base.InitDefaultPropertiesValue();
      ExpertData.IconPath = "pack://application:,,,/Common.Primitives;component/Images/Icons/CTrader.png";
    }

    public override void UpdateIcon()
    {
      // The bitmap is built once per instance; freezing makes it immutable so WPF can use it off
      // its creating thread.
      if (ExpertIcon != null)
        return;

      ExpertIcon = new BitmapImage(new Uri(ExpertData.IconPath));
      ExpertIcon.Freeze();
    }

    public override void Init()
    {
      // Any role other than Source or Receiver throws. Both interactors get Subscribe, which
      // derived terminals override.
      BaseInteractor = Type switch
      {
        RoleType.Source => new SourceInteractor(Subscribe),
        RoleType.Receiver => new ReceiverInteractor(Subscribe),
        _ => throw new NotSupportedException($"{nameof(Init)} : {Type}")
      };

      // These stay attached for the object's life, unlike the status and notification events that
      // AttachEvents hooks only per run.
      BaseInteractor.RefreshTokensEvent += OnRefreshTokens;
      BaseInteractor.GetSettingsHandler += GetSettingsHandler;
      BaseInteractor.SetSettingsHandler += SetSettingsHandler;

      NotificationPanelVisibility = Visibility.Visible;

      OnUpdateStatus(ConnectionState);
    }

    private void OnRefreshTokens(RefreshTokenModel tokens)
    {
      CtBaseData.CtAccessToken = tokens?.AccessToken ?? string.Empty;
      CtBaseData.CtRefreshToken = tokens?.RefreshToken ?? string.Empty;
      CtBaseData.CtExpiry = tokens?.ExpiresIn ?? 2_628_000;

      // If the scheme config reports updating the tokens for this Guid, that is enough; otherwise
      // the whole expert data is serialized.
      if (_cfgService.SchemaConfig.UpdateCTraderTokens(ExpertData.Guid, CtBaseData.CtAccessToken, CtBaseData.CtRefreshToken))
        return;

      _cfgService.SchemaConfig.Serialize(ExpertData);
    }

    protected virtual ICtSettings GetSettingsHandler(ICtSettings settingItem)
    {
      return settingItem;
    }

    protected virtual void SetSettingsHandler(ICtSettings settingItem)
    { }

    /// <summary>
    /// Called by each Start and undone by Stop's teardown, so status and error events reach the
    /// view only during a run.
    /// </summary>
    public virtual void AttachEvents()
    {
      BaseInteractor.NotificationEvent += OnNotification;
      BaseInteractor.UpdateStatusEvent += OnUpdateStatus;
    }


    public virtual void DetachEvents()
    {
      BaseInteractor.UpdateStatusEvent -= OnUpdateStatus;
      BaseInteractor.NotificationEvent -= OnNotification;
    }

    /// <summary>
    /// A null exception clears the notification; otherwise its message is shown.
    /// </summary>
    protected virtual void OnNotification(Exception ex)
    {
      UpdateView(() =>
      {
        if (ex == null)
        {
          ClearNotification();
          return;
        }

        ErrorNotification(ex.Message);
      });
    }

    private void ClearNotification()
    {
      NotificationFirstPartText = NotificationSecondPartText = string.Empty;
    }

    private void ErrorNotification(string message)
    {
      NotificationFirstPartText = Notification.FirstPart.Error;
      NotificationSecondPartText = message;
    }

    /// <summary>
    /// ConnectionState, color, button text and status are set together inside UpdateView.
    /// </summary>
    protected virtual void OnUpdateStatus(StatusType statusType)
    {
      UpdateView(() =>
      {
        ConnectionState = statusType;

        switch (ConnectionState)
        {
          case StatusType.Connected:
          {
            ClearNotification();

            NotificationFirstPartColor.Color = Color.FromRgb(235, 235, 235);
            StartStopButtonTextProperty = CtNotification.Button.Stop;
            StatusExpert = StatusExpertType.Ok;
            break;
          }
          case StatusType.Wait:
          {
            NotificationFirstPartColor.Color = Color.FromRgb(33, 150, 243);
            StartStopButtonTextProperty = CtNotification.Button.Wait;
            StatusExpert = StatusExpertType.Notification;
            break;
          }
          case StatusType.Disconnected:
          {
            NotificationFirstPartColor.Color = Color.FromRgb(248, 45, 58);
            StartStopButtonTextProperty = CtNotification.Button.Start;
            StatusExpert = StatusExpertType.Error;
            break;
          }
        }
      });
    }

    /// <summary>
    /// Created per Start and nulled in its finally block; Stop and a settings change cancel it to
    /// end a start early.
    /// </summary>
    private CancellationTokenSource _startCts;

    /// <summary>
    /// Returns true only if the interactor started. A call during another start returns false at
    /// once. Failure or an exception stops the terminal; cancellation leaves teardown to the
    /// canceller.
    /// </summary>
    public virtual async Task<bool> Start()
    {
      if (_inStart)
        return false;

      _inStart = true;

      _startCts = new CancellationTokenSource();

      try
      {
        ClearNotification();

        Logger.Info(ExpertData.NameInScheme, LoggerTag.CT_Start, "Starting");

        // Wait status and event hooks go in before the interactor starts, so status and errors
        // raised during startup reach the view.
        OnUpdateStatus(StatusType.Wait);
        AttachEvents();

        var startInfo = new StartInfo
        {
          AccountInfo = new AccountInfo
          {
            Login = CtBaseData.CtLogin,
            Id = CtBaseData.CtAccountId,
            IsLive = CtBaseData.CtIsLive
          },
          TerminalHash = ExpertData.TerminalHash,
          TerminalName = Name,
          AccessToken = CtBaseData.CtAccessToken,
          RefreshToken = CtBaseData.CtRefreshToken,
          ExpiresIn = CtBaseData.CtExpiry
        };

        var success = await BaseInteractor.Start(startInfo, _startCts.Token);
        if (success == false)
        {
          Stop();
          return false;
        }

        Logger.Info(ExpertData.NameInScheme, LoggerTag.CT_Start, "Started");
        return true;
      }
      catch (OperationCanceledException)
      {
        // Cancellation comes from Stop or a settings change, which already handle teardown, so
        // Stop is not called here.
        return false;
      }
      catch (Exception ex)
      {
        Logger.Error(ExpertData.NameInScheme, LoggerTag.CT_Error, ex.Message);
        // _inStart is still true because the finally block has not run, so Stop takes its deferred
        // path and shows this message after teardown.
        Stop(ex.Message);
      }
      finally
      {
        // Clearing _inStart releases WaitingForStartToComplete; the source is cancelled, disposed
        // and nulled so the next Start creates a fresh one.
        _inStart = false;
        _startCts.Cancel();
        _startCts.Dispose();
        _startCts = null;
      }

      return false;
    }

    private volatile bool _inStop;

    /// <summary>
    /// A repeated call during a stop only shows Wait. If a start is running, teardown waits for it
    /// on a background task and then runs on the dispatcher, where the argument decides whether
    /// error text is cleared or set.
    /// </summary>
    public virtual void Stop(string notification = null)
    {
      if (_inStop)
      {
        OnUpdateStatus(StatusType.Wait);
        return;
      }

      _inStop = true;
      _startCts?.Cancel();

      if (_inStart)
      {
        ErrorNotification("Please wait, the terminal stops");
        Task.Run(async () =>
        {
          await WaitingForStartToComplete();
          Host.Dispatcher.BeginInvoke(new Action(() =>
          {
            Stop();

            if (notification == null)
            {
              ClearNotification();
            }
            else
            {
              ErrorNotification(notification);
            }
          }));
        });
        return;
      }

      Stop();

      // Inside this method the name Stop binds to this local function, the lambda above included,
      // so teardown does not re-enter the guard; clearing _inStop last allows the next stop.
      void Stop()
      {
        DetachEvents();
        BaseInteractor.Stop();
        OnUpdateStatus(StatusType.Disconnected);
        Logger.Info(ExpertData.NameInScheme, LoggerTag.CT_Stop, Notification.Stop.Stopped);
        _inStop = false;
      }
    }

    public override void DeleteTerminal(bool saveScheme = true)
    {
      // Stops any run, including a pending start, before the base removes the terminal.
      Stop();
      base.DeleteTerminal(saveScheme);
    }

    #region properties

    private string _startStopButtonTextProperty;

    public string StartStopButtonTextProperty
    {
      get => _startStopButtonTextProperty;
      set => Set(ref _startStopButtonTextProperty, value);
    }

    private StatusType _connectionState;

    public StatusType ConnectionState
    {
      get => _connectionState;
      set
      {
        // Set returns false for an unchanged value, so nothing runs then. The double toggle leaves
        // IsActive as it was, for example true to false to true, while its setter runs twice.
        if (!Set(ref _connectionState, value)) return;

        //Notify ui to update state
        IsActive = !IsActive;
        IsActive = !IsActive;
      }
    }

    #endregion

    private volatile bool _inStart;
    /// <summary>
    /// Non-null while a deferred settings restart is pending.
    /// </summary>
    private Task _settingAwaiter;

    /// <summary>
    /// Snapshots the expert data and shows the settings dialog; cancel restores the snapshot. On
    /// accept, a connected or waiting terminal restarts if IsRestartAfterSaveSettingsRequired says
    /// so, after any running start finishes.
    /// </summary>
    public override bool ShowSettingsAndFillData()
    {
      SettingsIsOpened = true;

      if (IsSelected == false)
        IsSelected = true;

      var oldData = ExpertData.Clone();

      var settingsWindows = Host.GetService<ISettingsWindow>();
      settingsWindows.Init(this);

      if (!ModalWindow.ShowDialog((System.Windows.Controls.UserControl)settingsWindows))
      {
        ExpertData = oldData.Clone();

        SettingsIsOpened = false;

        return false;
      }

      ApplyCtSettings(oldData);

      // A restart from an earlier dialog is still pending, so this one only applies settings and
      // returns.
      if (_settingAwaiter != null)
      {
        SettingsIsOpened = false;
        return true;
      }

      void UpdateSettings()
      {
        UpdateInfo();
        ClearNotification();
      }

      if ((ConnectionState == StatusType.Connected || ConnectionState == StatusType.Wait) && IsRestartAfterSaveSettingsRequired(oldData))
      {
        if (_inStart)
        {
          ErrorNotification("Please wait, there are settings changes");

          _startCts?.Cancel();

          // Off the dispatcher: waits for the start to end, then 50 ms more. If the cancelled
          // start left the terminal disconnected, only the info is refreshed; otherwise it stops
          // and starts again, without awaiting Start.
          _settingAwaiter = Task.Run(async () =>
          {
            await WaitingForStartToComplete();
            await Task.Delay(50);

            if (ConnectionState == StatusType.Disconnected)
            {
              Host.Dispatcher.BeginInvoke(UpdateInfo);
            }
            else
            {
              Stop();
              Host.Dispatcher.BeginInvoke(new Action(() =>
              {
                UpdateSettings();
              }));
              Start();
            }
            _settingAwaiter = null;
          });
        }
        else
        {
          // No start is running, so the restart happens at once; Start is not awaited and the
          // dialog returns while it connects.
          Stop();
          UpdateInfo();
          Start();
        }
      }
      else
      {
        UpdateInfo();
      }

      SettingsIsOpened = false;
      return true;
    }

    public override List<Type> SettingTabs(List<Type> tabs) => CtSettingsTabs.Get(tabs);

    protected virtual void ApplyCtSettings(IExpertData oldData)
    { }

    /// <summary>
    /// Base rule: only a NameInScheme change forces a restart; derived terminals add their own
    /// checks.
    /// </summary>
    protected virtual bool IsRestartAfterSaveSettingsRequired(IExpertData oldData)
    {
      if (ExpertData.NameInScheme != oldData.NameInScheme)
        return true;

      return false;
    }

    /// <summary>
    /// Polls every 50 ms until Start's finally block clears _inStart.
    /// </summary>
    private async Task WaitingForStartToComplete()
    {
      while (_inStart)
        await Task.Delay(50);
    }

    /// <summary>
    /// Saves the account credentials and tokens so AfterApplyTemplate can put them back; the cast
    /// throws if the expert data is not the shared account type.
    /// </summary>
    protected override void BeforeApplyTemplate()
    {
      base.BeforeApplyTemplate();
      var exp = (ICtBaseExpertData)ExpertData;

      _ctSaveOptions = new CtTemplateSaveOptions
      {
        Login = exp.CtLogin,
        AccountId = exp.CtAccountId,
        IsLive = exp.CtIsLive,
        Expiry = exp.CtExpiry,
        AccessToken = exp.CtAccessToken,
        RefreshToken = exp.CtRefreshToken,
      };
    }

    /// <summary>
    /// Restores the values saved by BeforeApplyTemplate, so the template does not keep its own
    /// account or tokens; without that earlier call _ctSaveOptions is null.
    /// </summary>
    protected override void AfterApplyTemplate()
    {
      base.AfterApplyTemplate();
      var exp = (ICtBaseExpertData)ExpertData;

      exp.CtLogin = _ctSaveOptions.Login;
      exp.CtAccountId = _ctSaveOptions.AccountId;
      exp.CtIsLive = _ctSaveOptions.IsLive;
      exp.CtExpiry = _ctSaveOptions.Expiry;
      exp.CtAccessToken = _ctSaveOptions.AccessToken;
      exp.CtRefreshToken = _ctSaveOptions.RefreshToken;
    }

    /// <summary>
    /// Re-running the status update reloads the localized button text after a language change.
    /// </summary>
    public void LocalizationChangeHandler()
    {
      OnUpdateStatus(ConnectionState);
    }

    public void AttachLocalizationEvent()
    {
      LocalizationResource.LocalizationChanged += LocalizationChangeHandler;
    }

    public void DetachLocalizationEvent()
    {
      LocalizationResource.LocalizationChanged -= LocalizationChangeHandler;
    }

    /// <summary>
    /// By default there are no subscriptions; derived terminals return the ones they create for the
    /// given client.
    /// </summary>
    protected virtual IEnumerable<IDisposable> Subscribe(OpenClient client)
    {
      return new List<IDisposable>();
    }
    
    public class CtNotification : Notification
    {
      public new static LocalizationItem Error = new LocalizationItem("Error", nameof(Error));
      public static LocalizationItem Account = new LocalizationItem("Account", nameof(Account));

      public class Button: LocalizationNode
      {
        public static LocalizationItem Start = new LocalizationItem("Start", nameof(Start));
        public static LocalizationItem Stop = new LocalizationItem("Stop", nameof(Stop));
        public static LocalizationItem Wait = new LocalizationItem("Wait", nameof(Wait));
      }

      public class ErrorItems: LocalizationNode
      {
        public static LocalizationItem AccessTokenExpire =
          new LocalizationItem("Access token has expired", nameof(AccessTokenExpire));
        public static LocalizationItem NotAuthorized =
          new LocalizationItem("Trading account is not authorized", nameof(NotAuthorized));
      }
    }

    #region template

    public class CtTemplateSaveOptions
    {
      public long Login { get; set; }
      public long AccountId { get; set; }
      public bool IsLive { get; set; }
      public long Expiry { get; set; }
      public string AccessToken { get; set; }
      public string RefreshToken { get; set; }
    }


    private CtTemplateSaveOptions _ctSaveOptions;

    #endregion
  }
}
