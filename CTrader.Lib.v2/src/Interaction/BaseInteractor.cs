/*
 * Connects one trading account, keeps its tokens valid and passes its order and position updates
 * to the open and history order views. Start resolves the trading service, connects, refreshes or
 * re-obtains tokens, authorizes, loads the account, then creates the session, attaches events and
 * calls Subscribe. Subscribe starts three channel-reading loops that share one cancellation
 * source, and also adds the terminal-specific subscriptions. When the API announces a reconnect,
 * the loops are cancelled and the subscriptions disposed; after reconnecting, Subscribe runs again
 * and the account is re-authorized. Derived classes decide what an update means through the
 * abstract handlers and the virtual Is* filters, and the query methods answer from the session's
 * account data.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Common.Dependency;
using Common.Dependency.Orders;
using Common.Logger;
using Common.Primitives.Enums;
using CTrader.Api.v2;
using CTrader.Api.v2.Exceptions;
using CTrader.Api.v2.Helpers;
using CTrader.Lib.v2.Pipelines;
using CTrader.Lib.v2.Session;
using CTrader.Lib.v2.Trading;
using CTrader.Lib.v2.Trading.Info;
using CTrader.Lib.v2.Trading.Services;
using CTrader.Lib.v2.UI.Controls.CtAccountIdBox.Authorize;
using WelroTor.Lib;
using WelroTor.Lib.Copier2Common.OrdersManagement;
using WelroTor.Lib.Data.Orders;
using LoggerTag = Common.Logger.LoggerTag;
using Order = WelroTor.Lib.Data.Orders.Order;

#endregion

namespace CTrader.Lib.v2.Interaction
{
    public abstract class BaseInteractor : IOrderInformer
    {
        /// <summary>
        /// These are public delegate fields, not events, so an owner assigns them directly, and
        /// each assignment replaces the previous handler.
        /// </summary>
        public Action BeforeReconnectingEvent;
        public Action AfterReconnectingEvent;
        /// <summary>
        /// Raised by RefreshTokensProcessing with the new tokens. It is raised with null when the
        /// account is not found in Start or when reauthorization runs out of attempts.
        /// </summary>
        public Action<RefreshTokenModel> RefreshTokensEvent;
        /// <summary>
        /// Holds the disposables returned by _terminalSubscribe; they are disposed on reconnect and
        /// in Stop.
        /// </summary>
        private readonly Disposer _subscribers = new Disposer();
        /// <summary>
        /// Shared by the three reader loops. GetCancellationToken cancels the old source before
        /// creating a new one, so loops from an earlier Subscribe end before the new ones read.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Supplied by the derived class. Subscribe calls it with the live or demo client and keeps
        /// whatever it returns for later disposal.
        /// </summary>
        private readonly Func<OpenClient, IEnumerable<IDisposable>> _terminalSubscribe;
        /// <summary>
        /// Used by GetSettings and SetSettings; while unassigned, GetSettings returns null and
        /// SetSettings does nothing.
        /// </summary>
        public Func<ICtSettings, ICtSettings> GetSettingsHandler;
        public Action<ICtSettings> SetSettingsHandler;

        protected BaseInteractor(RoleType type, Func<OpenClient, IEnumerable<IDisposable>> subscribe)
        {
            RoleType = type;
            _terminalSubscribe = subscribe;
        }

        public SessionService Session { get; set; }

        /// <summary>
        /// Stays 0 until Start has created the session and it holds an account.
        /// </summary>
        public long Login => Session?.Account == null ? 0L : Session.Account.Trader.TraderLogin;

        /// <summary>
        /// Resolved from Host only on the first Start because of the ??=, then reused by later
        /// starts.
        /// </summary>
        protected ITradingService Service { get; private set; }

        public event Action<Exception> NotificationEvent;

        public event Action<StatusType> UpdateStatusEvent;

        protected RoleType RoleType { get; }

        /// <summary>
        /// Needs Session and Service to exist, which is why Start calls it only after creating the
        /// SessionService. The current value of UpdateStatusEvent is added here; delegates are
        /// immutable, so handlers added to this class's event afterwards are not forwarded.
        /// </summary>
        protected virtual void AttachEvents()
        {
            Session.UpdateStatusEvent += UpdateStatusEvent;

            Service.AfterReconnectingEvent += OnAfterReconnecting;
            Service.Api.BeforeReconnectingEvent += OnBeforeReconnecting;
        }

        /// <summary>
        /// Each step is null-checked so Stop works even when Start failed before the session or API
        /// existed.
        /// </summary>
        protected virtual void DetachEvents()
        {
            if (Session != null)
                Session.UpdateStatusEvent -= UpdateStatusEvent;

            var apiService = Service?.Api;
            if (apiService == null)
                return;

            Service.AfterReconnectingEvent -= OnAfterReconnecting;
            apiService.BeforeReconnectingEvent -= OnBeforeReconnecting;
        }

        /// <summary>
        /// Order matters: the outer handler runs first, then the Wait status makes the error loop
        /// drop incoming errors, and only then are the loops cancelled and the subscriptions
        /// disposed.
        /// </summary>
        private void OnBeforeReconnecting()
        {
            BeforeReconnectingEvent?.Invoke();

            Logger.Warning(Session.Info.TerminalName, LoggerTag.CT_Connection, "Disconnect, try reconnecting");
            Session.StatusType = StatusType.Wait;

            _cts.Cancel();
            _subscribers.Dispose();
        }

        /// <summary>
        /// Starts fresh loops and subscriptions with a new token, re-authorizes with the stored
        /// access token, and then sets Connected, which lets the error loop handle errors again.
        /// </summary>
        private async Task OnAfterReconnecting()
        {
            Subscribe();
            await Service.Authorize(Session.Info.AccessToken);
            
            Session.StatusType = StatusType.Connected;
            Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Connection, "Reconnected");

            AfterReconnectingEvent?.Invoke();
        }

        private CancellationToken GetCancellationToken()
        {
            _cts?.Cancel();

            _cts = new CancellationTokenSource();

            return _cts.Token;
        }

        /// <summary>
        /// The three loop methods are started without awaiting and their tasks are discarded; each
        /// runs until its token is cancelled, its channel completes, or the API is disabled. A
        /// second call ends the first set through GetCancellationToken.
        /// </summary>
        protected void Subscribe()
        {
            var token = GetCancellationToken();
            SubscribeToErrors(token);
            SubscribeToOrderUpdates(token);
            SubscribeToPositionUpdates(token);

            // The client is chosen by the account's live flag, so Session.Account must already be
            // set.
            var client = Service.Api.GetClient(Session.Account.IsLive);
            _subscribers.AddRange(_terminalSubscribe?.Invoke(client));
        }

        /// <summary>
        /// Errors are always logged, but a notification is raised only while the API is
        /// disconnected.
        /// </summary>
        protected virtual void OnErrorEvent(ErrorInfo error)
        {
            Logger.Warning(Session.Info.TerminalName, LoggerTag.CT_Error,
                $"[{error.Type}] : {error.Message}");

            if (!Service.Api.IsConnected)
                NotificationEvent?.Invoke(new Exception(error.Message));
        }

        /// <summary>
        /// WaitToReadAsync returns false when the channel completes and throws when the token is
        /// cancelled; the empty catch absorbs that exception, and the finally stops the service's
        /// error stream whichever way the loop ends.
        /// </summary>
        private async Task SubscribeToErrors(CancellationToken token)
        {
            var reader = Service.GetErrorsChannel();

            try
            {
                while (await reader.Reader.WaitToReadAsync(token) && !Service.Api.IsDisabled)
                {
                    while (reader.Reader.TryRead(out var error))
                    {
                        // Errors that arrive during Wait (reconnecting or refreshing tokens) are
                        // dropped, not kept for later.
                        if (Session.StatusType == StatusType.Wait)
                            continue;

                        // An invalid-token error triggers RefreshTokens instead of an error event.
                        // A null result returns from the loop, so no further errors are read until
                        // the next Subscribe. Success stores the tokens and sets Connected,
                        // because RefreshTokens left the status at Wait.
                        if (error.Message.Contains("CH_ACCESS_TOKEN_INVALID"))
                        {
                            var refreshTokensModel = await WelroTor.Lib.Extensions.TryFuncNotNullAsync<RefreshTokenModel>(RefreshTokens, "Refresh tokens error", "SubscribeToErrors");

                            if (refreshTokensModel == null)
                                return;
                            
                            Session.Info.UpdateTokens(refreshTokensModel);
                            Session.StatusType = StatusType.Connected;

                            continue;
                        }

                        OnErrorEvent(error);
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Service.StopErrors();
            }
        }

        /// <summary>
        /// Inside the switch, continue moves to the next TryRead and skips OnPositionUpdates, while
        /// break falls through to it; types not listed also reach it. For example, a Modify without
        /// a diff is skipped, and a Delete is first moved to history by IsDelete.
        /// </summary>
        private async Task SubscribeToPositionUpdates(CancellationToken token)
        {
            var reader = Service.GetPositionChannel();

            try
            {
                while (await reader.Reader.WaitToReadAsync(token) && !Service.Api.IsDisabled)
                {
                    while (reader.Reader.TryRead(out var value))
                    {
                        try
                        {
                            switch (value.Type)
                            {
                                case OperationType.None:
                                case OperationType.Reconcile:
                                    continue;
                                // Ticks only refresh the open orders grid and never reach
                                // OnPositionUpdates.
                                case OperationType.Tick:
                                    OnTick(value);
                                    continue;
                                // IsDelete moves the position to history as a side effect, so an
                                // override that returns false and skips the base call also skips
                                // the history entry.
                                case OperationType.Delete:
                                    if (!IsDelete(value)) continue;
                                    break;
                                case OperationType.Modify:
                                    if (!IsModify(value)) continue;
                                    break;
                                case OperationType.Open:
                                case OperationType.Execution:
                                    if (!IsOpen(value)) continue;
                                    break;
                            }

                            await OnPositionUpdates(value);
                        }
                        catch (Exception e)
                        {
                            // One failed update is logged, and the updates after it are still read.
                            Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Error, e, "Position update not handled");
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Service.StopPositionUpdates();
            }
        }

        /// <summary>
        /// The default accepts every Open and Execution update.
        /// </summary>
        protected virtual bool IsOpen(UpdatePositionModel model)
        {
            return true;
        }

        /// <summary>
        /// GetGridPositionInfo may return null, in which case the collection passed to UpdateInfo
        /// holds a null entry.
        /// </summary>
        protected virtual void OnTick(UpdatePositionModel model)
        {
            var order = GetGridPositionInfo(model);
            UpdateInfo(new TerminalOrders {order});
        }

        protected virtual bool IsModify(UpdatePositionModel model)
        {
            // Modifications are passed on only when the model reports a difference.
            return model.HasDiff;
        }

        protected virtual bool IsDelete(UpdatePositionModel model)
        {
            MoveToHistory(GetGridPositionInfo(model));
            
            return true;
        }

        protected abstract Task OnPositionUpdates(UpdatePositionModel model);

        /// <summary>
        /// Ticks refresh the grid. Reconcile, None and a Modify without a diff are skipped;
        /// &amp;&amp; binds tighter than ||, so !HasDiff applies only to Modify. Delete and
        /// Execution both go to history, then Execution stops there while Delete still reaches
        /// OnOrderUpdates.
        /// </summary>
        private async Task SubscribeToOrderUpdates(CancellationToken token)
        {
            var orderReader = Service.GetOrderUpdatesChannel();

            try
            {
                while (await orderReader.Reader.WaitToReadAsync(token) && !Service.Api.IsDisabled)
                {
                    while (orderReader.Reader.TryRead(out var value))
                    {
                        try
                        {
                            if (value.Type == OperationType.Tick)
                            {
                                UpdateInfo(new TerminalOrders {GetGridPendingOrder(value)});
                                continue;
                            }

                            if (value.Type == OperationType.Reconcile || value.Type == OperationType.None ||
                                value.Type == OperationType.Modify && !value.HasDiff)
                                continue;

                            if (value.Type == OperationType.Delete || value.Type == OperationType.Execution)
                            {
                                MoveToHistory(GetGridPendingOrder(value));

                                if (value.Type == OperationType.Execution)
                                    continue;
                            }

                            await OnOrderUpdates(value);
                        }
                        catch (Exception e)
                        {
                            Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Error, e, "Order update not handled");
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Service.StopOrderUpdates();
            }
        }

        protected abstract Task OnOrderUpdates(UpdatePendingOrderModel model);

        private void UpdateInfo(ITerminalOrders orders)
        {
            // The view model is resolved through Host on every call.
            Host.GetService<IOpenOrdersViewModel>().SaveOrders(orders);
        }

        /// <summary>
        /// Get position info for UI
        /// </summary>
        private Order GetGridPositionInfo(UpdatePositionModel updatePositionModel)
        {
            // A receiver ignores unlabeled positions; the label is parsed as a number for
            // FirstParentTicket below.
            if (RoleType == RoleType.Receiver && String.IsNullOrWhiteSpace(updatePositionModel.Label))
                return null;

            var position = updatePositionModel.New;

            // The ?. guards the lookup against a null New before the null check that follows.
            var symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == position?.Symbol);

            // The zero LotSize check keeps the division below from producing an infinite or NaN
            // lot.
            if (position == null || symbol == null || symbol.Data.LotSize == 0)
                return null;

            // Monetary volume over lot size, rounded to two decimals; for example, 150000 / 100000
            // gives a Lot of 1.5.
            var volume = Math.Round((double) position.Volume.ToMonetary() / symbol.Data.LotSize, 2);

            // A numeric label becomes FirstParentTicket; otherwise a source uses its own OrderId
            // and other roles use 0. An unparsable direction gives Inactive, and the market price
            // is Ask for "Buy" and Bid for anything else.
            return new Order
            {
                FirstParentTicket = (long.TryParse(position.Label, out var parentId) ? parentId : RoleType == RoleType.Source ? position.OrderId : 0),
                Ticket = position.Id,
                Comment = position.Comment,
                Lot = volume,
                Operation = Enum.TryParse(position.Direction, out OpType val) ? val : OpType.Inactive,
                Symbol = position.Symbol,
                CurrentMarketPrice = position.Direction == "Buy" ? symbol.Ask : symbol.Bid,
                Entry = position.Price,
                StopLoss = position.StopLoss,
                TakeProfit = position.TakeProfit,
                Commission = position.Commission,
                CurrentProfit = position.NetProfit,
                Swap = position.Swap,
                OpenTime = position.OpenTime.DateTime,
                AccountBalance = Session.Account.Balance,
                AccountEquity = Session.Account.Equity,
                AccountNumber = (int)Session.Account.Id,
                TerminalHash = Session.Info.TerminalHash,
            };
        }

        /// <summary>
        /// Get pending order info for UI
        /// </summary>
        private Order GetGridPendingOrder(UpdatePendingOrderModel updateOrderModel)
        {
            if (RoleType == RoleType.Receiver && String.IsNullOrWhiteSpace(updateOrderModel.Label))
                return null;

            var order = updateOrderModel.New;

            var symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == order?.Symbol);

            if (order == null || symbol == null || symbol.Data.LotSize == 0)
                return null;

            var volume = Math.Round((double) order.Volume.ToMonetary() / symbol.Data.LotSize, 2);

            // Pending orders fall back to their own Id for a source. Direction and type are joined
            // into one name before parsing, e.g. "Sell" and "Stop" become "SellStop", and a failed
            // parse gives Inactive. The expiry is DateTime.MinValue when expiry is disabled.
            return new Order
            {
                FirstParentTicket = (long.TryParse(order.Label, out var parentId) ? parentId : RoleType == RoleType.Source ? order.Id : 0),
                Ticket = order.Id,
                Comment = order.Comment,
                Lot = volume,
                Operation = Enum.TryParse(order.Direction + order.Type, out OpType val) ? val : OpType.Inactive,
                Symbol = order.Symbol,
                CurrentMarketPrice = order.Direction == "Buy" ? symbol.Ask : symbol.Bid,
                Entry = order.Price,
                StopLoss = order.StopLoss,
                TakeProfit = order.TakeProfit,
                OpenTime = order.OpenTime.DateTime,
                ExpirationDate1 = order.IsExpiryEnabled ? order.Expiry.DateTime : DateTime.MinValue,
                AccountBalance = Session.Account.Balance,
                AccountEquity = Session.Account.Equity,
                AccountNumber = (int) Session.Account.Id,
                TerminalHash = Session.Info.TerminalHash,
            };
        }

        /// <summary>
        /// Prepare order info and send order to UI orders control
        /// </summary>
        /// <param name="infoOrder"></param>
        private void MoveToHistory(Order infoOrder)
        {
            // Null comes from the grid converters when an update is filtered out, and is ignored.
            // The market price is zeroed because the entry is no longer live.
            if (infoOrder == null)
                return;
            
            infoOrder.CurrentMarketPrice = 0;

            var historyOrder = new TerminalOrders {infoOrder};

            Host.GetService<IHistoryOrdersViewModel>().SaveOrders(historyOrder);
        }

        /// <summary>
        /// Cancellation is checked between the network steps rather than passed into them. It
        /// returns false when no tokens could be obtained, throws ConnectionException when the
        /// connect call leaves the API disconnected, and throws when the account is missing.
        /// Session, and therefore Login, exists only after every step before it has succeeded.
        /// </summary>
        public virtual async Task<bool> Start(StartInfo startInfo, CancellationToken cancellationToken)
        {
            Service ??= Host.GetService<ITradingService>();

            // The API instance is set on every start, even when the service is reused.
            Service.SetApi(Host.GetService<IApiService>());

            cancellationToken.ThrowIfCancellationRequested();

            await Service.Connect();

            if (!Service.Api.IsConnected)
                throw new ConnectionException(null);

            cancellationToken.ThrowIfCancellationRequested();

            // The refresh token from startInfo is tried first; RefreshTokensProcessing falls back
            // to web reauthorization.
            var refreshTokensModel = await RefreshTokensProcessing(
                startInfo.AccountInfo.IsLive,
                startInfo.RefreshToken,
                startInfo.AccountInfo.Login);

            if (refreshTokensModel == null)
                return false;
            
            startInfo.UpdateTokens(refreshTokensModel);

            cancellationToken.ThrowIfCancellationRequested();

            await Service.Authorize(startInfo.AccountInfo.Id, startInfo.AccountInfo.IsLive, startInfo.AccessToken);

            var account = await Service.GetAccountModel(startInfo.AccountInfo.Id, startInfo.AccountInfo.IsLive);
            if (account == null)
            {
                RefreshTokensEvent?.Invoke(null);
                throw new Exception($"Account: {startInfo.AccountInfo.Id}, not found!");
            }

            cancellationToken.ThrowIfCancellationRequested();

            // RefreshTokens is handed to the session as its refresh callback.
            Session = new SessionService(startInfo, RefreshTokens);

            AttachEvents();

            // Subscribe comes after Init because it reads Session.Account to pick the client.
            Session.Init(account);
            Subscribe();

            return true;
        }

        /// <summary>
        /// Detaching first keeps reconnect events from re-subscribing during shutdown; then the
        /// loops are cancelled and the subscriptions, service and session are disposed. Event also
        /// calls this when token handling fails.
        /// </summary>
        public virtual void Stop()
        {
            DetachEvents();

            _cts?.Cancel();

            _subscribers.Dispose();
            Service?.Dispose();
            Session?.Dispose();
        }

        /// <summary>
        /// Sets Wait so the error loop ignores errors during the refresh. Exceptions are logged and
        /// count as failure. On success the service is re-authorized with the new access token, but
        /// the status stays Wait here; the error loop sets Connected afterwards.
        /// </summary>
        private async Task<RefreshTokenModel> RefreshTokens()
        {
            if (Session == null) return null;

            Session.StatusType = StatusType.Wait;
            Logger.Warning(Session.Info.TerminalName, LoggerTag.CT_Connection, "Tokens refreshing");

            RefreshTokenModel tokens = null;

            try
            {
                tokens = await RefreshTokensProcessing(
                    Session.Account.IsLive,
                    Session.Info.RefreshToken, Session.Info.AccountInfo.Login);
            }
            catch (Exception e)
            {
                Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Error, e.Message);
            }

            if (tokens == null)
                Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Connection, "Tokens NOT refreshed");
            else
            {
                await Service.Authorize(tokens.AccessToken);

                Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Connection, "Tokens refreshed, account authorized");
            }
            
            return tokens;
        }

        public bool InRefreshTokensProcessing { get; private set; }

        /// <summary>
        /// First stage: refresh through the service when a refresh token exists. A TimeoutException
        /// falls through to web reauthorization, while any other exception goes to Event, which
        /// notifies, stops the interactor and returns null. The flag stays true for the whole
        /// process and is cleared on success or in Event.
        /// </summary>
        private async Task<RefreshTokenModel> RefreshTokensProcessing(bool isLive, string refreshToken, long accountLogin)
        {
            InRefreshTokensProcessing = true;
            RefreshTokenModel tokens = null;

            try
            {
                if (!string.IsNullOrWhiteSpace(refreshToken))
                {
                    var cts = new CancellationTokenSource();

                    try
                    {
                        tokens = await Service.RefreshTokens(isLive, refreshToken, cts.Token);
                    }
                    finally
                    {
                        cts.Cancel();
                        cts.Dispose();
                    }
                }
            }
            catch (TimeoutException) { }
            catch (Exception e) { return Event(e); }

            try
            {
                // Reauthorization runs only when the first stage gave nothing: a blank refresh
                // token, a timeout or a null result.
                tokens ??= await ReauthorizeProcessing(accountLogin);
            }
            catch (Exception e)
            {
                return Event(e);
            }

            RefreshTokensEvent?.Invoke(tokens);
            InRefreshTokensProcessing = false;

            return tokens;
        }

        /// <summary>
        /// The loop runs for attempts 3, 2 and 1, since --attempts yields 2, 1 and then 0, giving
        /// three tries by default. Each try waits up to two minutes for web authorization, and a
        /// timeout throws and ends all tries. The account list then gets five seconds; when it is
        /// late, the list is empty and the next try begins.
        /// </summary>
        private async Task<RefreshTokenModel> ReauthorizeProcessing(long accountLogin, int attempts = 3)
        {
            var auth = new WebAuthorize();
            
            do
            {
                NotificationEvent?.Invoke(new Exception($"Need to reauthorize account {accountLogin}"));
                var authTask = auth.Authorize();

                if (await Task.WhenAny(Task.Delay(TimeSpan.FromMinutes(2)), authTask) != authTask)
                    throw new TimeoutException("Failed to authorized, timed out");

                // The task has completed here, so Result does not block; a faulted task rethrows
                // wrapped in an AggregateException.
                var result = authTask.Result;

                if (result == null)
                    throw new Exception("Failed to authorize");

                // ExpiresIn becomes seconds remaining, truncated by the cast; an expiry 3600.7
                // seconds from now gives 3600.
                var tokens = new RefreshTokenModel
                {
                    AccessToken = result.AccessToken,
                    RefreshToken = result.RefreshToken,
                    ExpiresIn = (long)(result.ExpiresIn - DateTimeOffset.UtcNow).TotalSeconds
                };

                NotificationEvent?.Invoke(new Exception("Account access check"));
                var accountTask = Service.GetAccounts(tokens.AccessToken);

                var accounts = await Task.WhenAny(accountTask, Task.Delay(TimeSpan.FromSeconds(5))) == accountTask
                    ? accountTask.Result
                    : new List<ProtoOACtidTraderAccount>();

                // Tokens are accepted only if they can reach the requested login;
                // NotificationEvent is then raised with null.
                if (accounts.Any(acc => acc.TraderLogin == accountLogin))
                {
                    NotificationEvent?.Invoke(null);
                    return tokens;
                }
            } while (--attempts > 0);

            RefreshTokensEvent?.Invoke(null);

            throw new Exception("Failed to authorize");
        }

        public IList<SymbolModel> GetSymbolCollection()
        {
            return Session.Account.Symbols.ToList();
        }

        public int GetOrderCount()
        {
            return Session.Account.Positions.Count;
        }

        /// <summary>
        /// Only the exact uppercase "BUY" and "SELL" match; any other text returns 0.
        /// </summary>
        public int GetOrderCountByDirection(string operation)
        {
            var tradeSide = operation switch
            {
                "BUY" => ProtoOATradeSide.Buy,
                "SELL" => ProtoOATradeSide.Sell,
                _ => (ProtoOATradeSide?) null
            };

            return tradeSide == null
                ? 0
                : Session.Account.Positions.Count(p => p.TradeSide == tradeSide);
        }

        public int GetOrderCountBySymbol(string symbol)
        {
            return Session.Account.Positions.Count(p => p.Symbol.Name == symbol);
        }

        /// <summary>
        /// Each order is rounded before summing, so three positions of 0.333 lots add up to 0.99.
        /// An order with a missing symbol or a zero lot size adds 0. Pending orders count only when
        /// requested.
        /// </summary>
        public double GetSumLots(bool hasPendingOrders)
        {
            var positionLots = Session.Account.Positions.Sum(marketOrder =>
            {
                var lotSize = marketOrder.Symbol?.Data.LotSize ?? 0;
                if (lotSize == 0)
                {
                    return 0.0d;
                }
                var volumeInLots = (double) marketOrder.Volume / lotSize;

                return Math.Round(volumeInLots, 2);
            });

            var pendingOrderLots = hasPendingOrders ? Session.Account.PendingOrders.Sum(pendingOrder =>
            {
                var lotSize = pendingOrder.Symbol?.Data.LotSize ?? 0;
                if (lotSize == 0)
                {
                    return 0.0d;
                }
                var volumeInLots = (double) pendingOrder.Volume / lotSize;

                return Math.Round(volumeInLots, 2);
            }) : 0.0d;

            return positionLots + pendingOrderLots;
        }

        /// <summary>
        /// An unknown symbol returns a default model. PredictMargin is always 0, and LotSize is
        /// filled only for the UsdPerMillionUsd commission type, otherwise 0.
        /// </summary>
        public FreeMarginFilterModel GetFreeMarginInfo(double volume, string symbolName,
            ProtoOATradeSide direction)
        {
            var symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == symbolName);

            if (symbol == null)
                return new FreeMarginFilterModel();

            return new FreeMarginFilterModel
            {
                PredictMargin = 0,
                FreeMargin = Session.Account.FreeMargin,
                Leverage = Session.Account.Trader.LeverageInCents,
                LotSize = symbol.Data.CommissionType == ProtoOACommissionType.UsdPerMillionUsd ? symbol.Data.LotSize : 0
            };
        }

        /// <summary>
        /// Checks whether a position with the given ticket (label) exists
        /// </summary>
        public bool HasPosition(string ticket)
        {
            return Session.Account.Positions.Any(p => p.Label == ticket);
        }

        /// <summary>
        /// Checks whether a pending order with the given ticket (label) exists
        /// </summary>
        public bool HasPendingOrder(string ticket)
        {
            return Session.Account.PendingOrders.Any(o => o.Label == ticket);
        }

        /// <summary>
        /// Multiplies by the symbol's pip size; 15 pips at a pip size of 0.0001 gives 0.0015. An
        /// unknown symbol gives 0.
        /// </summary>
        public double GetPipsInPrice(string symbolName, int pips)
        {
            var symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == symbolName);
            if (symbol == null)
                return 0;

            return symbol.PipSize * pips;
        }

        /// <summary>
        /// Buy returns Bid and Sell returns Ask; other sides throw, and an unknown symbol returns
        /// 0.
        /// </summary>
        public double GetActualPrice(string symbolName, ProtoOATradeSide direction)
        {
            var symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == symbolName);
            if (symbol == null)
                return 0;

            return direction switch
            {
                ProtoOATradeSide.Buy => symbol.Bid,
                ProtoOATradeSide.Sell => symbol.Ask,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public double GetPriceInPips(string symbolName, double price)
        {
            var symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == symbolName);
            if (symbol == null)
                return 0;

            return symbol.Data.GetPipsFromPrice(price);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this returns only when the symbol is unknown or
        /// both prices are already nonzero. Otherwise it blocks the caller with Wait until SpotWait
        /// completes.
        /// </summary>
        public void SubscribeSymbolOnSpot(string symbolName)
        {
            var symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == symbolName);
            if (symbol == null || symbol.Ask != 0 && symbol.Bid != 0)
                return;
            
            Service.SpotWait(new[] {symbol.Id}).Wait();
        }

        /// <summary>
        /// Positions are searched first, then pending orders, both by exact label; 0 is returned
        /// when neither matches.
        /// </summary>
        public double GetCurrentLotVolume(string ticket)
        {
            double volume = 0;

            var position = Session.Account.Positions.FirstOrDefault(o => o.Label == ticket);
            if (position != null)
            {
                volume = Math.Round((double) position.Volume / position.Symbol.Data.LotSize, 2);
            }
            else
            {
                var pendingOrder = Session.Account.PendingOrders.FirstOrDefault(o => o.Label == ticket);
                if (pendingOrder != null)
                    volume = Math.Round((double) pendingOrder.Volume / pendingOrder.Symbol.Data.LotSize, 2);
            }

            return volume;
        }

        /// <summary>
        /// The handler receives the given item or a new default. The as cast yields null if the
        /// handler returns another type.
        /// </summary>
        protected T GetSettings<T>(T settingItem = null)
            where T : class, ICtSettings, new()
        {
            return GetSettingsHandler?.Invoke(settingItem ?? new T()) as T;
        }
 
        protected void SetSettings<T>(T settingItem) where T : class, ICtSettings, new()
        {
            SetSettingsHandler?.Invoke(settingItem);
        }

        /// <summary>
        /// Notifies the owner, stops the whole interactor and clears the flag; it returns null so
        /// callers can return its result directly.
        /// </summary>
        private RefreshTokenModel Event(Exception ex)
        {
            NotificationEvent?.Invoke(ex);
            Stop();
            InRefreshTokensProcessing = false;

            return null;
        }
    }
}
