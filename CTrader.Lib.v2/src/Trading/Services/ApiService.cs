/*
 * Holds one live and one demo client, the subscriptions on them and a shared list of requests
 * awaiting answers, all guarded by _gate. Each request goes through Send, which lists a
 * PendingRequest before sending; OnMessage hands each incoming response to the earliest matching
 * listed request. When a current client's stream ends, OnStreamEnd raises BeforeReconnectingEvent
 * and calls Connect again, every five seconds after a failure, until it succeeds or Dispose is
 * called. New orders go through EnqueueMessage, which waits for no answer and only logs a failed
 * send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logger;
using CTrader.Api.v2;
using CTrader.Api.v2.Exceptions;
using CTrader.Lib.v2.Trading.Info;
using Google.Protobuf;

namespace CTrader.Lib.v2.Trading.Services
{
    /// <summary>
    /// IApiService over a live and a demo OpenClient made by the factories. The server answers a
    /// client's requests in the order they were sent, so a request's answer is the first message
    /// of its response type and account id (or an error for its account) that no earlier request
    /// on that client has taken. A lost stream makes new clients and connects again.
    /// </summary>
    public class ApiService : IApiService
    {
        /// <summary>
        /// Called on every Connect, so each reconnect works on fresh client objects.
        /// </summary>
        private readonly Func<OpenClient> _liveFactory;
        private readonly Func<OpenClient> _demoFactory;
        private readonly TimeSpan _timeout;
        /// <summary>
        /// Guards _pending, _subscriptions, the two client fields and the reconnect check.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Kept in sending order, so FirstOrDefault in OnMessage always finds the earliest waiting
        /// request.
        /// </summary>
        private readonly List<PendingRequest> _pending = new List<PendingRequest>();
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        private OpenClient _live;
        private OpenClient _demo;
        /// <summary>
        /// Set under _gate, so only one OnStreamEnd runs the reconnect loop, even when both streams
        /// end together.
        /// </summary>
        private bool _isReconnecting;

        /// <summary>
        /// Each Send waits at most timeoutInSeconds for its answer.
        /// </summary>
        public ApiService(Func<OpenClient> live, Func<OpenClient> demo, int timeoutInSeconds)
        {
            _liveFactory = live;
            _demoFactory = demo;
            _timeout = TimeSpan.FromSeconds(timeoutInSeconds);
        }

        public event Action Connected;

        public event Action BeforeReconnectingEvent;

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Set only by Dispose; it stops the reconnect loop and makes later stream ends ignored.
        /// </summary>
        public bool IsDisabled { get; private set; }

        /// <summary>
        /// Returns the current client, so it is null before the first Connect and a different
        /// object after each reconnect.
        /// </summary>
        public IObservable<IMessage> LiveObservable => _live;

        public IObservable<IMessage> DemoObservable => _demo;

        public OpenClient GetClient(bool isLive) => isLive ? _live : _demo;

        /// <summary>
        /// Replaces the clients with new ones, connects them and authorises the application on
        /// both, then raises Connected.
        /// </summary>
        public async Task Connect()
        {
            // Dropping first fails every request still waiting on the old clients and empties the
            // lists, so no answer from the new clients can reach them.
            DropClients();
            var live = _liveFactory();
            var demo = _demoFactory();
            // Subscribing before connecting means no answer, the application auth answer included,
            // can arrive before its listener.
            lock (_gate)
            {
                _live = live;
                _demo = demo;
                _subscriptions.Add(Listen(live));
                _subscriptions.Add(Listen(demo));
            }

            var credentials = new ApiCredentialsInfo();
            // Both clients connect and authorise in parallel; if either fails, Connect throws
            // before IsConnected is set, and OnStreamEnd's loop tries again.
            await Task.WhenAll(new[] { live, demo }.Select(async client =>
            {
                await client.Connect();
                // Sent with no account id, so it takes the first matching auth response on that
                // client, or a protocol error.
                await Send<ProtoOAApplicationAuthRes>(client, new ProtoOAApplicationAuthReq { ClientId = credentials.ClientId, ClientSecret = credentials.Secret },
                    ProtoOAPayloadType.ProtoOaApplicationAuthReq, null, CancellationToken.None);
            }));

            IsConnected = true;
            Connected?.Invoke();
        }

        #region Requests
        /// <summary>
        /// Only this request and RefreshTokens pass the caller's token; the others wait until the
        /// answer or the timeout.
        /// </summary>
        public Task AuthorizeAccount(long accountId, bool isLive, string accessToken, CancellationToken token)
        {
            return Send<ProtoOAAccountAuthRes>(GetClient(isLive), new ProtoOAAccountAuthReq { CtidTraderAccountId = accountId, AccessToken = accessToken },
                ProtoOAPayloadType.ProtoOaAccountAuthReq, accountId, token);
        }

        /// <summary>
        /// No account id, so an OA error carrying no account answers it if it is the earliest such
        /// request on the client.
        /// </summary>
        public Task<ProtoOARefreshTokenRes> RefreshTokens(bool isLive, string refreshToken, CancellationToken token)
        {
            return Send<ProtoOARefreshTokenRes>(GetClient(isLive), new ProtoOARefreshTokenReq { RefreshToken = refreshToken },
                ProtoOAPayloadType.ProtoOaRefreshTokenReq, null, token);
        }

        public async Task<ProtoOATrader> GetTrader(long accountId, bool isLive)
        {
            return (await Send<ProtoOATraderRes>(GetClient(isLive), new ProtoOATraderReq { CtidTraderAccountId = accountId },
                ProtoOAPayloadType.ProtoOaTraderReq, accountId)).Trader;
        }

        public async Task<ProtoOAAsset[]> GetAssets(long accountId, bool isLive)
        {
            return (await Send<ProtoOAAssetListRes>(GetClient(isLive), new ProtoOAAssetListReq { CtidTraderAccountId = accountId },
                ProtoOAPayloadType.ProtoOaAssetListReq, accountId)).Asset.ToArray();
        }

        public async Task<ProtoOALightSymbol[]> GetLightSymbols(long accountId, bool isLive)
        {
            return (await Send<ProtoOASymbolsListRes>(GetClient(isLive), new ProtoOASymbolsListReq { CtidTraderAccountId = accountId },
                ProtoOAPayloadType.ProtoOaSymbolsListReq, accountId)).Symbol.ToArray();
        }

        /// <summary>
        /// Fetches the full symbols of the light ones and joins them with their names and assets.
        /// </summary>
        public async Task<SymbolModel[]> GetSymbolModels(long accountId, bool isLive, ProtoOALightSymbol[] lightSymbols, ProtoOAAsset[] assets)
        {
            // One request for all the light symbols; the collection initializer adds each id to
            // the repeated field.
            var request = new ProtoOASymbolByIdReq { CtidTraderAccountId = accountId, SymbolId = { lightSymbols.Select(s => s.SymbolId) } };
            var symbols = (await Send<ProtoOASymbolByIdRes>(GetClient(isLive), request, ProtoOAPayloadType.ProtoOaSymbolByIdReq, accountId)).Symbol;

            return symbols.Select(symbol =>
            {
                // First throws if a returned symbol is not among the light ones; the assets use
                // FirstOrDefault, leaving BaseAsset or QuoteAsset null when the list lacks one.
                var light = lightSymbols.First(s => s.SymbolId == symbol.SymbolId);
                return new SymbolModel
                {
                    Id = symbol.SymbolId,
                    Name = light.SymbolName,
                    Data = symbol,
                    BaseAsset = assets.FirstOrDefault(a => a.AssetId == light.BaseAssetId),
                    QuoteAsset = assets.FirstOrDefault(a => a.AssetId == light.QuoteAssetId)
                };
            }).ToArray();
        }

        public async Task<IEnumerable<ProtoOALightSymbol>> GetConversionSymbols(long accountId, bool isLive, long baseAssetId, long quoteAssetId)
        {
            var request = new ProtoOASymbolsForConversionReq { CtidTraderAccountId = accountId, FirstAssetId = baseAssetId, LastAssetId = quoteAssetId };
            return (await Send<ProtoOASymbolsForConversionRes>(GetClient(isLive), request, ProtoOAPayloadType.ProtoOaSymbolsForConversionReq, accountId)).Symbol;
        }

        /// <summary>
        /// Asks both servers, so the list holds the token's live and demo accounts, each once.
        /// </summary>
        public async Task<IReadOnlyList<ProtoOACtidTraderAccount>> GetAccountsList(string accessToken)
        {
            // A failure on either server fails the whole call; WhenAll keeps input order, so
            // DistinctBy keeps the live entry when both servers list an account.
            var answers = await Task.WhenAll(new[] { _live, _demo }.Select(client => Send<ProtoOAGetAccountListByAccessTokenRes>(client,
                new ProtoOAGetAccountListByAccessTokenReq { AccessToken = accessToken }, ProtoOAPayloadType.ProtoOaGetAccountListByAccessTokenReq, null)));

            return answers.SelectMany(a => a.CtidTraderAccount).DistinctBy(a => a.CtidTraderAccountId).ToArray();
        }

        public Task<ProtoOAReconcileRes> GetAccountOrders(long accountId, bool isLive)
        {
            return Send<ProtoOAReconcileRes>(GetClient(isLive), new ProtoOAReconcileReq { CtidTraderAccountId = accountId },
                ProtoOAPayloadType.ProtoOaReconcileReq, accountId);
        }

        public async Task<List<ProtoOADeal>> GetDeals(long accountId, bool isLive, DateTimeOffset from, DateTimeOffset to)
        {
            // The range goes as Unix milliseconds.
            var request = new ProtoOADealListReq { CtidTraderAccountId = accountId, FromTimestamp = from.ToUnixTimeMilliseconds(), ToTimestamp = to.ToUnixTimeMilliseconds() };
            return (await Send<ProtoOADealListRes>(GetClient(isLive), request, ProtoOAPayloadType.ProtoOaDealListReq, accountId)).Deal.ToList();
        }

        public Task SubscribeToSpots(long accountId, bool isLive, long[] symbolIds)
        {
            return Send<ProtoOASubscribeSpotsRes>(GetClient(isLive), new ProtoOASubscribeSpotsReq { CtidTraderAccountId = accountId, SymbolId = { symbolIds } },
                ProtoOAPayloadType.ProtoOaSubscribeSpotsReq, accountId);
        }
        #endregion

        #region Trading
        /// <summary>
        /// Sends a new market or pending order; stop loss and take profit in pips go as prices
        /// relative to the fill or order price (in 1/100000).
        /// </summary>
        public void CreateNewOrder(OrderModel order, long accountId, bool isLive)
        {
            // order.Volume goes unconverted, in the model's own units.
            var request = new ProtoOANewOrderReq { CtidTraderAccountId = accountId, SymbolId = order.Symbol.Id, Volume = order.Volume, TradeSide = order.TradeSide };
            if (!string.IsNullOrEmpty(order.Label))
                request.Label = order.Label;
            if (!string.IsNullOrEmpty(order.Comment))
                request.Comment = order.Comment;
            if (order.IsStopLossEnabled)
                request.RelativeStopLoss = (long)Math.Round(order.StopLossInPips * order.Symbol.PipSize * 100000);
            if (order.IsTakeProfitEnabled)
                request.RelativeTakeProfit = (long)Math.Round(order.TakeProfitInPips * order.Symbol.PipSize * 100000);

            // For example 5 digits with the pip at position 4 gives 10 points per pip, so a 1.5
            // pip range is 15 points.
            var pointsInPip = Math.Pow(10, order.Symbol.Data.Digits - order.Symbol.Data.PipPosition);
            switch (order)
            {
                case PositionModel position:
                    request.OrderType = position.IsMarketRange ? ProtoOAOrderType.MarketRange : ProtoOAOrderType.Market;
                    if (position.IsMarketRange)
                    {
                        request.BaseSlippagePrice = position.BaseSlippagePrice;
                        request.SlippageInPoints = (int)Math.Round(position.MarketRangeInPips * pointsInPip);
                    }
                    break;

                case PendingOrderModel pending:
                    // Any kind other than Stop or StopLimit goes as Limit.
                    request.OrderType = pending.Type switch
                    {
                        PendingOrderType.Stop => ProtoOAOrderType.Stop,
                        PendingOrderType.StopLimit => ProtoOAOrderType.StopLimit,
                        _ => ProtoOAOrderType.Limit
                    };
                    // Limit orders carry the limit price, stop kinds the stop price, the same
                    // mapping PendingOrderModel.Update reads back.
                    if (pending.Type == PendingOrderType.Limit)
                        request.LimitPrice = pending.Price;
                    else
                        request.StopPrice = pending.Price;
                    if (pending.Type == PendingOrderType.StopLimit)
                        request.SlippageInPoints = (int)Math.Round(pending.LimitRangeInPips * pointsInPip);
                    if (pending.IsExpiryEnabled)
                        request.ExpirationTimestamp = pending.ExpiryTime.ToUnixTimeMilliseconds();
                    break;
            }

            // No answer is awaited; the outcome arrives as messages on the observables.
            EnqueueMessage(request, ProtoOAPayloadType.ProtoOaNewOrderReq, GetClient(isLive));
        }

        public void EnqueueMessage(IMessage message, ProtoOAPayloadType payloadType, OpenClient client)
        {
            // A failed send is only logged; the caller never sees it.
            client.SendMessage(message, payloadType).ContinueWith(
                t => Logger.Error(LoggerTag.CT_Connection, t.Exception, $"{message.Descriptor.Name} not sent"), TaskContinuationOptions.OnlyOnFaulted);
        }
        #endregion

        #region Answers
        /// <summary>
        /// Sends a request and waits up to the timeout for its answer; an error answer throws with
        /// its code and description.
        /// </summary>
        private async Task<TRes> Send<TRes>(OpenClient client, IMessage request, ProtoOAPayloadType payloadType, long? accountId, CancellationToken token = default)
            where TRes : IMessage
        {
            // Listed before sending, so an answer arriving right after the send finds its request.
            var pending = new PendingRequest(client, typeof(TRes), accountId);
            lock (_gate)
            {
                _pending.Add(pending);
            }

            try
            {
                await client.SendMessage(request, payloadType);
            }
            catch
            {
                // Removed on a failed send so the listed request cannot take the answer meant for
                // a later one.
                lock (_gate)
                {
                    _pending.Remove(pending);
                }

                throw;
            }

            // On a timeout the request stays listed, so its late answer is not taken for another.
            var answer = await pending.Answer.Task.WaitAsync(_timeout, token);
            // Before this point a dropped client has ended the wait with ConnectionException, the
            // timeout with TimeoutException and the token with cancellation; an error answer
            // reaches here because OnMessage matches errors to any response type.
            return answer switch
            {
                ProtoErrorRes error => throw new Exception($"Code: {error.ErrorCode} | Description: {error.Description}"),
                ProtoOAErrorRes error => throw new Exception($"Code: {error.ErrorCode} | Description: {error.Description}"),
                _ => (TRes)answer
            };
        }

        private IDisposable Listen(OpenClient client)
        {
            // Both a stream error and a normal completion count as a lost stream.
            return client.Subscribe(message => OnMessage(client, message), error => OnStreamEnd(client, error), () => OnStreamEnd(client, null));
        }

        private void OnMessage(OpenClient client, IMessage message)
        {
            // Events and other messages whose type name does not end in "Res" are left to the
            // observables' other subscribers.
            if (!message.Descriptor.Name.EndsWith("Res"))
                return;

            PendingRequest request;
            lock (_gate)
            {
                var accountId = GetAccountId(message);
                var waiting = _pending.Where(p => p.Client == client);
                // For example, with a trader request for account 1 waiting ahead of an asset
                // request for account 2, an OA error for account 2 answers the asset request; any
                // other response needs the same type and, when it names an account, the same
                // account.
                request = message switch
                {
                    // A protocol error names no account: it answers the first request without one.
                    ProtoErrorRes => waiting.OrderBy(p => p.AccountId != null).FirstOrDefault(),
                    ProtoOAErrorRes => waiting.FirstOrDefault(p => p.AccountId == accountId),
                    _ => waiting.FirstOrDefault(p => p.ResponseType == message.GetType() && (accountId == null || p.AccountId == accountId))
                };

                // A response that matches no listed request is dropped.
                if (request == null)
                    return;

                // Removing under the lock keeps a second response from going to the same request.
                _pending.Remove(request);
            }

            request.Answer.TrySetResult(message);
        }

        private static long? GetAccountId(IMessage message)
        {
            // Looked up by its proto field name; a message without the field, or with it unset,
            // gives null.
            var field = message.Descriptor.FindFieldByName("ctid_trader_account_id");
            return field != null && field.Accessor.HasValue(message) ? (long)field.Accessor.GetValue(message) : null;
        }
        #endregion

        #region Reconnect
        /// <summary>
        /// A current client's stream ended or failed: connect again until it works or the service
        /// is disposed.
        /// </summary>
        private async void OnStreamEnd(OpenClient client, Exception error)
        {
            lock (_gate)
            {
                // Ends of replaced clients, which DropClients disposes during Connect, are ignored
                // because they are no longer _live or _demo.
                if (IsDisabled || _isReconnecting || (client != _live && client != _demo))
                    return;

                _isReconnecting = true;
            }

            IsConnected = false;
            Logger.Warning(LoggerTag.CT_Connection, $"Connection lost {error?.Message}, reconnecting");
            BeforeReconnectingEvent?.Invoke();

            // Each Connect starts with DropClients, so every retry replaces both clients.
            while (!IsDisabled && !IsConnected)
            {
                try
                {
                    await Connect();
                }
                catch (Exception ex)
                {
                    Logger.Error(LoggerTag.CT_Connection, ex, "Reconnect failed");
                    await Task.Delay(TimeSpan.FromSeconds(5));
                }
            }

            _isReconnecting = false;
        }

        /// <summary>
        /// Stops listening to the clients, disposes them and fails the requests still waiting.
        /// </summary>
        private void DropClients()
        {
            IDisposable[] items;
            PendingRequest[] waiting;
            lock (_gate)
            {
                // Nulls are skipped because the client fields are null before the first Connect
                // and after an earlier drop.
                items = _subscriptions.Concat(new IDisposable[] { _live, _demo }).Where(item => item != null).ToArray();
                waiting = _pending.ToArray();
                _subscriptions.Clear();
                _pending.Clear();
                _live = _demo = null;
            }

            foreach (var item in items)
                item.Dispose();

            // Done outside the lock; each waiting Send then throws ConnectionException.
            foreach (var request in waiting)
                request.Answer.TrySetException(new ConnectionException(null));
        }
        #endregion

        public void Dispose()
        {
            // Set before dropping, so the stream ends that disposing causes start no reconnect.
            IsDisabled = true;
            IsConnected = false;
            DropClients();
        }

        /// <summary>
        /// A request waiting for its answer on one client.
        /// </summary>
        private sealed class PendingRequest
        {
            public PendingRequest(OpenClient client, Type responseType, long? accountId)
            {
                Client = client;
                ResponseType = responseType;
                AccountId = accountId;
            }

            public OpenClient Client { get; }

            public Type ResponseType { get; }

            public long? AccountId { get; }

            /// <summary>
            /// Continuations run asynchronously, so the awaiting Send does not resume on the thread
            /// delivering messages or dropping clients.
            /// </summary>
            public TaskCompletionSource<IMessage> Answer { get; } = new TaskCompletionSource<IMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }
}
