/*
 * Tracks the status of one connected session and keeps its tokens fresh with a one-shot timer that
 * fires every minute. Setting StatusType to Connected starts the timer, any other status stops it,
 * and each real change raises UpdateStatusEvent. On each tick it checks whether the tokens are
 * within two minutes of expiry. If so, it calls the supplied refresh delegate, stores the new
 * tokens, resets StartTime and re-arms the timer. Init is what first sets the status to Connected,
 * and Dispose forces Disconnected before it disposes the timer.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using CTrader.Lib.v2.Trading;
using WelroTor.Lib;
using Common.Logger;

namespace CTrader.Lib.v2.Session;

public class SessionService : IDisposable
{
    /// <summary>
    /// The moment the current tokens were obtained; expiry is measured from here, so it is reset
    /// after each successful refresh.
    /// </summary>
    public DateTime StartTime { get; set; }
    public StartInfo Info { get; set; }
    public AccountModel Account { get; set; }
    
    private bool _isOnRefreshTokenTimer;
    public bool IsOnRefreshTokenTimer {
        get => _isOnRefreshTokenTimer;
        private set
        {
            if (_isOnRefreshTokenTimer == value)
            {
                return;
            }
            
            _isOnRefreshTokenTimer = value;
            if (_isOnRefreshTokenTimer) _refresher.Start();
            else _refresher.Stop();
        }
    }

    private readonly Timer _refresher;
    
    public SessionService(StartInfo startInfo, Func<Task<RefreshTokenModel?>> refreshToken)
    {
        StartTime = DateTime.Now;
        Info = startInfo;
        
        _refresher = new Timer(TimeSpan.FromMinutes(1).TotalMilliseconds);
        // With AutoReset off, a slow refresh cannot overlap the next tick; the handler re-arms the
        // timer itself on every path.
        _refresher.AutoReset = false;
        _refresher.Elapsed += async (_, _) => {
            _refresher.Stop();
            if (!IsNeedRefresh())
            {
                _refresher.Start();
                return;
            }
            var result = await refreshToken.TryFuncNotNullAsync("Refresh tokens error");
            if (result == null)
            {
                // After a failed refresh, the timer is re-armed only while still Connected, so a
                // disconnect during the await ends the retries.
                if (IsOnRefreshTokenTimer) _refresher.Start();
                return;
            }
            Info.UpdateTokens(result);
            StartTime = DateTime.Now;
            StatusType = StatusType.Connected;
            _refresher.Start();
        };
    }
    
    public void Init(AccountModel account)
    {
        Account = account;
        StatusType = StatusType.Connected;
    }
    
    private bool IsNeedRefresh()
    {
        TimeSpan timePass = DateTime.Now - StartTime;
        // Example: an ExpiresIn of 3600 gives a threshold of 58 minutes after StartTime.
        TimeSpan needInterval = TimeSpan.FromSeconds(Info.ExpiresIn).Add(TimeSpan.FromMinutes(-2));
        var isNeed = timePass >= needInterval;
        if (isNeed)
        {
            Logger.Info(Info.TerminalName, LoggerTag.CT_RefreshToken, "Time to refresh tokens");
        }
        return isNeed;
    }
    
    public bool IsActive => StatusType != StatusType.Disconnected;
    
    private StatusType _statusType;
    public StatusType StatusType
    {
        get => _statusType;
        set
        {
            if (value == _statusType)
            {
                return;
            }

            _statusType = value;
            // The refresh timer runs only while the status is Connected.
            IsOnRefreshTokenTimer = _statusType == StatusType.Connected;
            OnUpdateStatus();
        }
    }

    public event Action<StatusType>? UpdateStatusEvent;
    private void OnUpdateStatus()
    {
        UpdateStatusEvent?.Invoke(StatusType);
    }

    public void Dispose()
    {
        StatusType = StatusType.Disconnected;
        _refresher?.Dispose();
    }
}
