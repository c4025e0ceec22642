/*
 * Keeps an in-memory copy of one trading account and pushes its changes to consumers through
 * channels. GetAccountModel loads the account, its symbols, conversion symbols, open positions and
 * pending orders, then subscribes every symbol to spot prices and waits for first prices on the
 * symbols in use. After the API reports a connection, spot, execution and error messages from the
 * live and demo streams drive handlers that update quotes, tick values, positions and pending
 * orders. Consumers read position, pending-order and error updates from unbounded channels kept
 * per account id, and most methods need _account to have been set by GetAccountModel first.
 */
using CTrader.Api.v2.Helpers;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Trading.Info;
using CTrader.Lib.v2.Trading.Request;
using Google.Protobuf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace CTrader.Lib.v2.Trading.Services
{
    public class TradingService : ITradingService
    {
        /// <summary>
        /// Holds every stream subscription made in Subscribe so that Dispose can end them together.
        /// </summary>
        private readonly Disposer _subscribers = new Disposer();

        /// <summary>
        /// Each of the three channel maps is keyed by account id and holds at most one channel per
        /// id; the Get methods replace the entry and the Stop methods remove and complete it.
        /// </summary>
        private readonly ConcurrentDictionary<long, Channel<UpdatePositionModel>> _positionChannels = new ConcurrentDictionary<long, Channel<UpdatePositionModel>>();
        private readonly ConcurrentDictionary<long, Channel<UpdatePendingOrderModel>> _orderChannels = new ConcurrentDictionary<long, Channel<UpdatePendingOrderModel>>();
        private readonly ConcurrentDictionary<long, Channel<ErrorInfo>> _errorsChannels = new ConcurrentDictionary<long, Channel<ErrorInfo>>();

        /// <summary>
        /// Symbol ids still waiting for a first usable spot; only the keys matter, and OnSpotEvent
        /// removes an id once that symbol has a non-zero tick value.
        /// </summary>
        private readonly ConcurrentDictionary<long, object> _spotWait = new ConcurrentDictionary<long, object>();
        /// <summary>
        /// Set by GetAccountModel; the channel methods, order creation, spot subscription,
        /// Reconcile and the spot handler all dereference it, so they fail with a null reference
        /// before it is set.
        /// </summary>
        private AccountModel _account;

        public event Func<Task> AfterReconnectingEvent;

        public IApiService Api { get; private set; }

        #region Configure
        /// <summary>
        /// Must be called before Connect, since Connected is the only hook that attaches the stream
        /// handlers.
        /// </summary>
        public void SetApi(IApiService apiService)
        {
            Api = apiService;
            Api.Connected += ApiConnected;
        }

        public async Task Connect()
        {
            await Api.Connect();
        }

        /// <summary>
        /// Authorizes with explicit account data and does not touch _account, unlike the overload
        /// below.
        /// </summary>
        public async Task Authorize(long accountId, bool isLive, string accessToken)
        {
            using (var cts = new CancellationTokenSource())
            {
                await Api.AuthorizeAccount(accountId, isLive, accessToken, cts.Token);

                cts.Cancel();
            }
        }

        /// <summary>
        /// Re-authorizes the account already loaded and then re-subscribes its symbols to spots,
        /// waiting for prices on the symbols that have positions or orders.
        /// </summary>
        public async Task Authorize(string accessToken)
        {
            await Api.AuthorizeAccount(_account.Id, _account.IsLive, accessToken, CancellationToken.None);
            await SubscribeSymbolsToSpot();
        }

        /// <summary>
        /// Each connection adds six new subscriptions to the disposer, two streams at a time; the
        /// reconnect handler is invoked without awaiting its returned task.
        /// </summary>
        private void ApiConnected()
        {
            Subscribe(Api.LiveObservable);
            Subscribe(Api.DemoObservable);

            AfterReconnectingEvent?.Invoke();
        }

        /// <summary>
        /// Copies the three token fields from the API answer into the library's own model.
        /// </summary>
        public async Task<RefreshTokenModel> RefreshTokens(bool isLive, string refreshToken, CancellationToken token)
        {
            var data = await Api.RefreshTokens(isLive, refreshToken, token);
            return new RefreshTokenModel
            {
                AccessToken = data.AccessToken,
                RefreshToken = data.RefreshToken,
                ExpiresIn = data.ExpiresIn
            };
        }
        #endregion

        #region Trading
        /// <summary>
        /// The account is stored in _account before the three fill steps, because each of them
        /// reads it.
        /// </summary>
        public async Task<AccountModel> GetAccountModel(long id, bool isLive)
        {
            var trader = await Api.GetTrader(id, isLive);
            var assets = await Api.GetAssets(id, isLive);

            var lightSymbols = await Api.GetLightSymbols(id, isLive);
            var model = new AccountModel
            {
                Id = id,
                IsLive = isLive,

                Symbols = await Api.GetSymbolModels(id, isLive, lightSymbols, assets),
                Trader = trader,
                RegistrationTime = DateTimeOffset.FromUnixTimeMilliseconds(trader.RegistrationTimestamp),
                Balance = MonetaryConverter.FromMonetary(trader.Balance),
                Assets = new ReadOnlyCollection<ProtoOAAsset>(assets),
                DepositAsset = assets.First(iAsset => iAsset.AssetId == trader.DepositAssetId)
            };
            _account = model;

            // Conversion symbols must exist before spots arrive, since OnSpotEvent needs them to
            // compute tick values; orders must be loaded before subscribing so the spot wait knows
            // which symbols are in use.
            await FillConversionSymbols();
            await FillAccountOrders();
            await SubscribeSymbolsToSpot();

            return model;
        }

        public async Task<IReadOnlyList<ProtoOACtidTraderAccount>> GetAccounts(string accessToken)
        {
            return await Api.GetAccountsList(accessToken);
        }
        #endregion

        #region Positions
        /// <summary>
        /// Creates a fresh unbounded channel and puts it in place of any earlier one for the
        /// current account; the earlier channel is not completed here.
        /// </summary>
        public Channel<UpdatePositionModel> GetPositionChannel()
        {
            var channel = Channel.CreateUnbounded<UpdatePositionModel>();
            _positionChannels.AddOrUpdate(_account.Id, channel, (_, _) => channel);

            return channel;
        }

        /// <summary>
        /// Removes the account's channel and completes its writer, so a reader draining it ends
        /// after the items already queued.
        /// </summary>
        public void StopPositionUpdates()
        {
            if (!_positionChannels.TryGetValue(_account.Id, out var channel))
                return;

            _positionChannels.TryRemove(_account.Id, out _);
            channel.Writer.TryComplete();
        }
        #endregion

        #region Errors
        /// <summary>
        /// Same replace-on-call rule as the position channel, for error reports.
        /// </summary>
        public Channel<ErrorInfo> GetErrorsChannel()
        {
            var channel = Channel.CreateUnbounded<ErrorInfo>();
            _errorsChannels.AddOrUpdate(_account.Id, channel, (_, _) => channel);

            return channel;
        }

        public void StopErrors()
        {
            if (!_errorsChannels.TryGetValue(_account.Id, out var channel))
                return;

            _errorsChannels.TryRemove(_account.Id, out _);
            channel.Writer.TryComplete();
        }
        #endregion

        #region Orders
        /// <summary>
        /// Same replace-on-call rule as the position channel, for pending-order updates.
        /// </summary>
        public Channel<UpdatePendingOrderModel> GetOrderUpdatesChannel()
        {
            var channel = Channel.CreateUnbounded<UpdatePendingOrderModel>();
            _orderChannels.AddOrUpdate(_account.Id, channel, (_, _) => channel);

            return channel;
        }

        public void StopOrderUpdates()
        {
            if (!_orderChannels.TryGetValue(_account.Id, out var channel))
                return;

            _orderChannels.TryRemove(_account.Id, out _);
            channel.Writer.TryComplete();
        }
        #endregion

        #region NewOrder
        /// <summary>
        /// Returns silently when the symbol id is not among the account symbols or the direction
        /// text does not parse as a trade side (parsing ignores case).
        /// </summary>
        public void CreateNewMarketOrder(NewPositionRequest orderRequest)
        {
            var symbol = _account.Symbols.FirstOrDefault(s => s.Id == orderRequest.SymbolId);
            if (symbol == null || !Enum.TryParse(orderRequest.Direction, true, out ProtoOATradeSide tradeSide))
                return;

            var newOrderModel = new PositionModel
            {
                Symbol = symbol,
                Volume = Convert.ToInt64(symbol.Data.LotSize * orderRequest.Volume),
                TradeSide = tradeSide,
                Comment = orderRequest.Comment,
                IsMarketRange = orderRequest.IsMarketRange,
                MarketRangeInPips = orderRequest.MarketRange,
                BaseSlippagePrice = symbol.Bid,

                IsStopLossEnabled = orderRequest.HasStopLoss,
                StopLossInPips = orderRequest.StopLoss,
                IsTrailingStopLossEnabled = orderRequest.HasTrailingStop,
                IsTakeProfitEnabled = orderRequest.HasTakeProfit,
                TakeProfitInPips = orderRequest.TakeProfit,
                Label = orderRequest.Label
            };

            Api.CreateNewOrder(newOrderModel, _account.Id, _account.IsLive);
        }

        /// <summary>
        /// Returns silently when the symbol is unknown or either the order type or the direction
        /// text fails to parse; both parses ignore case.
        /// </summary>
        public void CreateNewPendingOrder(NewPendingOrderRequest orderRequest)
        {
            var symbol = _account.Symbols.FirstOrDefault(s => s.Id == orderRequest.SymbolId);
            if (symbol == null
                || !Enum.TryParse(orderRequest.Type, true, out PendingOrderType type)
                || !Enum.TryParse(orderRequest.Direction, true, out ProtoOATradeSide tradeSide))
            {
                return;
            }

            var newOrderModel = new PendingOrderModel
            {
                Symbol = symbol,
                Volume = Convert.ToInt64(symbol.Data.LotSize * orderRequest.Volume),
                Price = orderRequest.Price,
                LimitRangeInPips = orderRequest.LimitRange,
                Type = type,
                TradeSide = tradeSide,
                Comment = orderRequest.Comment,
                IsExpiryEnabled = orderRequest.HasExpiry,
                ExpiryTime = orderRequest.Expiry,
                IsStopLossEnabled = orderRequest.HasStopLoss,
                StopLossInPips = orderRequest.StopLoss,
                IsTrailingStopLossEnabled = orderRequest.HasTrailingStop,
                IsTakeProfitEnabled = orderRequest.HasTakeProfit,
                TakeProfitInPips = orderRequest.TakeProfit,
                Label = orderRequest.Label
            };

            Api.CreateNewOrder(newOrderModel, _account.Id, _account.IsLive);
        }
        #endregion

        #region FillModels
        /// <summary>
        /// Runs one task per symbol and awaits them all together.
        /// </summary>
        private Task FillConversionSymbols()
        {
            return Task.WhenAll(_account.Symbols.Select(async symbol =>
            {
                // When the quote asset differs from the deposit asset, asks the API for the chain
                // of symbols linking them and maps each back to the account's own symbol model,
                // dropping ids the account does not have.
                if (symbol.QuoteAsset.AssetId != _account.DepositAsset.AssetId)
                {
                    var conversionSymbols = (await Api.GetConversionSymbols(_account.Id, _account.IsLive, symbol.QuoteAsset.AssetId, _account.DepositAsset.AssetId))
                        .Select(iLightSymbol => _account.Symbols.FirstOrDefault(iSymbol => iSymbol.Id == iLightSymbol.SymbolId))
                        .Where(iSymbol => iSymbol != null);
                    symbol.ConversionSymbols.AddRange(conversionSymbols);
                }
                else
                {
                    // A symbol already quoted in the deposit asset lists itself, so OnSpotEvent
                    // still finds a non-empty conversion list for it.
                    symbol.ConversionSymbols.Add(symbol);
                }
            }).ToArray());
        }

        /// <summary>
        /// Loads open positions and pending orders once into the account model; positions whose
        /// symbol id is not in the account get a null symbol.
        /// </summary>
        private async Task FillAccountOrders()
        {
            var orders = await Api.GetAccountOrders(_account.Id, _account.IsLive);
            var positions = orders.Position
                .Select(position => new { position, positionSymbol = _account.Symbols.FirstOrDefault(iSymbol => iSymbol.Id == position.TradeData.SymbolId) })
                .Select(a => new PositionModel(a.position, a.positionSymbol));
            var pendingOrders = orders.Order
                .Where(order => order.OrderType is ProtoOAOrderType.Limit or ProtoOAOrderType.Stop or ProtoOAOrderType.StopLimit)
                .Select(order => new { order, orderSymbol = _account.Symbols.FirstOrDefault(iSymbol => iSymbol.Id == order.TradeData.SymbolId) })
                .Select(a => new PendingOrderModel(a.order, a.orderSymbol));

            _account.Positions.AddRange(positions);
            _account.PendingOrders.AddRange(pendingOrders);

            await FixPositionsTicket();
        }

        /// <summary>
        /// Fills each position's OrderId from the deal that opened it, since the position data
        /// alone does not provide it.
        /// </summary>
        private async Task FixPositionsTicket()
        {
            if (!_account.Positions.Any()) return;
            var sortedPositions = _account.Positions.OrderBy(p => p.OpenTime).ToList();

            var firstPosition = sortedPositions.FirstOrDefault();
            // The deal query window runs from one second before the earliest open time to one
            // second after the latest: positions opened at t=100 s and t=400 s give a window of 99
            // s to 401 s.
            var fromTimestamp = firstPosition?.OpenTime.Subtract(TimeSpan.FromSeconds(1));
            if (fromTimestamp == null) return;

            var toTimestamp = sortedPositions.Last().OpenTime.AddSeconds(1);
            var deals = await Api.GetDeals(_account.Id, _account.IsLive, fromTimestamp.Value, toTimestamp);

            // Only filled deals are kept; when several match a position, the first one in the
            // returned order supplies the OrderId.
            deals = deals.Where(d => d.DealStatus == ProtoOADealStatus.Filled).ToList();
            foreach (var position in _account.Positions.Where(p => deals.Any(d => d.PositionId == p.Id)).ToList())
            {
                var deal = deals.FirstOrDefault(d => d.PositionId == position.Id);
                if (deal != null)
                {
                    position.OrderId = deal.OrderId;
                }
            }
        }
        #endregion

        #region Spot
        /// <summary>
        /// Subscribes every account symbol to spots, but only waits for those with open positions
        /// or pending orders. With none of either, the wait returns at once. The wait is registered
        /// before subscribing, because the first spots come right after the subscription's answer.
        /// </summary>
        public async Task SubscribeSymbolsToSpot()
        {
            // Symbols that appear in both positions and orders are waited on once, thanks to
            // Distinct.
            var positionSymbolIds = _account.Positions.Select(p => p.Symbol.Id).ToArray();
            var pendingOrderSymbolIds = _account.PendingOrders.Select(p => p.Symbol.Id).ToArray();
            var actualSymbolIds = positionSymbolIds.Concat(pendingOrderSymbolIds).Distinct().ToArray();

            var symbolIds = _account.Symbols.Select(s => s.Id).ToArray();

            var spotWait = SpotWait(actualSymbolIds);
            await Api.SubscribeToSpots(_account.Id, _account.IsLive, symbolIds);
            await spotWait;
        }

        /// <summary>
        /// The wait map is shared, so a call keeps polling every 25 ms as long as any id remains,
        /// including ids added by other calls; with no ids and an empty map it returns at once.
        /// </summary>
        public async Task SpotWait(params long[] symbolIds)
        {
            foreach (var id in symbolIds)
                _spotWait.TryAdd(id, null);

            while (_spotWait.Any())
                await Task.Delay(25);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Compares server state with the local model and reports each position or pending order
        /// found on both sides as a Reconcile update, with the local copy as Old and the server
        /// copy as New.
        /// </summary>
        public async Task Reconcile()
        {
            var orders = await Api.GetAccountOrders(_account.Id, _account.IsLive);
            var positions = orders.Position
                .Select(position => new { position, positionSymbol = _account.Symbols.FirstOrDefault(iSymbol => iSymbol.Id == position.TradeData.SymbolId) })
                .Select(a => new PositionModel(a.position, a.positionSymbol));

            var pendingOrders = orders.Order
                 .Where(order => order.OrderType is ProtoOAOrderType.Limit or ProtoOAOrderType.Stop or ProtoOAOrderType.StopLimit)
                 .Select(order => new { order, orderSymbol = _account.Symbols.FirstOrDefault(iSymbol => iSymbol.Id == order.TradeData.SymbolId) })
                 .Select(a => new PendingOrderModel(a.order, a.orderSymbol));

            // Local models are not replaced here, and items present on only one side produce no
            // update.
            foreach (var serverPosition in positions)
            {
                var position = _account.Positions.FirstOrDefault(p => p.Id == serverPosition.Id);
                if (position != null && _positionChannels.TryGetValue(_account.Id, out var positionChannel))
                {
                    positionChannel.Writer.TryWrite(new UpdatePositionModel
                    {
                        Old = PositionInfo.FromModel(position),
                        New = PositionInfo.FromModel(serverPosition),
                        Type = OperationType.Reconcile
                    });
                }
            }

            foreach (var serverOrder in pendingOrders)
            {
                var order = _account.PendingOrders.FirstOrDefault(o => o.Id == serverOrder.Id);
                if (order != null && _orderChannels.TryGetValue(_account.Id, out var orderChannel))
                {
                    orderChannel.Writer.TryWrite(new UpdatePendingOrderModel
                    {
                        Old = PendingOrderInfo.FromModel(order),
                        New = PendingOrderInfo.FromModel(serverOrder),
                        Type = OperationType.Reconcile
                    });
                }
            }
        }
        #endregion

        #region OnEvent
        /// <summary>
        /// Routes each message type to its handler; the last subscription receives every message
        /// but only uses the stream's error signal.
        /// </summary>
        private void Subscribe(IObservable<IMessage> observable)
        {
            _subscribers.AddRange(new List<IDisposable>
            {
                observable.OfType<ProtoOASpotEvent>().Subscribe(OnSpotEvent),
                observable.OfType<ProtoOAExecutionEvent>().Subscribe(OnExecutionEvent),
                observable.OfType<ProtoErrorRes>().Subscribe(OnErrorRes),
                observable.OfType<ProtoOAErrorRes>().Subscribe(OnOaErrorRes),
                observable.OfType<ProtoOAOrderErrorEvent>().Subscribe(OnOrderErrorRes),
                observable.Subscribe(_ =>  { }, OnStreamError)
            });
        }

        private void OnSpotEvent(ProtoOASpotEvent spotEvent)
        {
            // Spots for symbols outside the account are ignored.
            var symbol = _account.Symbols.FirstOrDefault(iSymbol => iSymbol.Id == spotEvent.SymbolId);
            if (symbol == null) return;

            // A spot may carry only one side; the missing side keeps the symbol's previous price,
            // which is zero before any price has arrived.
            var bid = symbol.Bid;
            if (spotEvent.HasBid)
            {
                // Prices arrive as relative integers and the symbol data converts them to real
                // prices.
                bid = symbol.Data.GetPriceFromRelative((long)spotEvent.Bid);
            }

            var ask = symbol.Ask;
            if (spotEvent.HasAsk)
            {
                ask = symbol.Data.GetPriceFromRelative((long)spotEvent.Ask);
            }

            var quote = new SymbolQuoteInfo(symbol.Id, bid, ask);
            symbol.OnTick(quote);

            // A symbol quoted in the deposit asset gets its tick value computed once, while it is
            // still zero; afterwards this test fails and the branch below runs, because such a
            // symbol lists itself as its only conversion symbol.
            if (symbol.QuoteAsset.AssetId == _account.DepositAsset.AssetId && symbol.TickValue == 0)
            {
                symbol.TickValue = symbol.Data.GetTickValue(symbol.QuoteAsset, _account.DepositAsset);
            }
            else if (symbol.ConversionSymbols.Count > 0)
            {
                // The conversion path waits until every symbol in the chain has a bid; with one
                // still at zero, the tick value stays as it was.
                var haveValue = symbol.ConversionSymbols.All(s => s.Bid != 0);
                if (haveValue)
                {
                    // Each conversion step passes its base asset, quote asset and current bid.
                    symbol.TickValue = symbol.Data.GetTickValue(symbol.QuoteAsset, _account.DepositAsset, symbol.ConversionSymbols.Select(iSymbol => new Tuple<ProtoOAAsset,ProtoOAAsset, double>(iSymbol.BaseAsset, iSymbol.QuoteAsset, iSymbol.Bid)));
                }
            }

            // Until a tick value exists, positions and orders are not updated and the symbol is
            // not released from the spot wait.
            if (symbol.TickValue == 0) return;

            PositionsTick(symbol.Id);
            PendingOrdersTick(symbol.Id);

            _account.UpdateStatus();

            // Releasing the id here is what lets SpotWait return.
            if (_spotWait.ContainsKey(symbol.Id))
                _spotWait.TryRemove(symbol.Id, out _);
        }

        /// <summary>
        /// Recalculates every position on the symbol and publishes a Tick update for each, only
        /// when the account has a position channel.
        /// </summary>
        private void PositionsTick(long symbolId)
        {
            var symbolPositions = _account.Positions.Where(p => p.Symbol.Id == symbolId).ToArray();
            // The channel is looked up once, so a channel swapped in during the loop gets no
            // updates from this tick.
            var doesPublisherExists = _positionChannels.TryGetValue(_account.Id, out var positionChannel);

            foreach (var position in symbolPositions)
            {
                position.OnSymbolTick();

                if (doesPublisherExists)
                {
                    positionChannel.Writer.TryWrite(new UpdatePositionModel
                    {
                        New = PositionInfo.FromModel(position),
                        Type = OperationType.Tick
                    });
                }
            }
        }

        /// <summary>
        /// Pending orders are not recalculated; each one on the symbol is republished as a Tick
        /// update so readers see fresh data.
        /// </summary>
        private void PendingOrdersTick(long symbolId)
        {
            var symbolOrders = _account.PendingOrders.Where(p => p.Symbol.Id == symbolId).ToArray();
            var doesPublisherExists = _orderChannels.TryGetValue(_account.Id, out var orderChannel);

            foreach (var order in symbolOrders)
            {
                if (doesPublisherExists)
                {
                    orderChannel.Writer.TryWrite(new UpdatePendingOrderModel
                    {
                        New = PendingOrderInfo.FromModel(order),
                        Type = OperationType.Tick
                    });
                }
            }
        }

        private void OnExecutionEvent(ProtoOAExecutionEvent executionEvent)
        {
            // Execution events can arrive before the account is loaded; they are dropped then.
            if (_account?.Positions == null || _account?.PendingOrders == null) return;

            // The position is looked up by the order's position id and the pending order by the
            // order id, so one event can touch both.
            var position = _account.Positions.FirstOrDefault(p => p.Id == executionEvent.Order.PositionId);
            var pendingOrder = _account.PendingOrders.FirstOrDefault(o => o.Id == executionEvent.Order.OrderId);

            var symbol = _account.Symbols.FirstOrDefault(s => s.Id == executionEvent.Order.TradeData.SymbolId);
            if (symbol == null) return;

            OperationType type = OperationType.None;
            // Snapshots are taken before any change so updates can carry the state before and
            // after.
            var oldPosition = position != null ? PositionInfo.FromModel(position) : null;
            var oldOrder = pendingOrder != null ? PendingOrderInfo.FromModel(pendingOrder) : null;

            // Later assignments to type override earlier ones within a case, so a fill of a known
            // pending order is reported as Execution on both channels.
            switch (executionEvent.ExecutionType)
            {
                case ProtoOAExecutionType.OrderFilled:
                case ProtoOAExecutionType.OrderPartialFill:
                    //Position
                    if (position != null)
                    {
                        // A fill on an existing position can reduce it; a volume of zero means it
                        // was closed and it leaves the account.
                        position.Update(executionEvent.Position, position.Symbol);

                        if (position.Volume == 0)
                        {
                            _account.Positions.Remove(position);
                            type = OperationType.Delete;
                        }
                        else
                        {
                            type = OperationType.Modify;
                        }
                    }
                    else
                    {
                        position = new PositionModel(executionEvent.Position, symbol);
                        _account.Positions.Add(position);
                        type = OperationType.Open;
                        // A new position takes its order id from the deal; the pending-order branch
                        // below replaces it when the fill came from a known pending order.
                        position.OrderId = executionEvent.Deal.OrderId;
                    }

                    //Pending order
                    if (pendingOrder != null)
                    {
                        // The filled pending order leaves the account but is still published below
                        // with its flag set, so readers learn it was filled.
                        _account.PendingOrders.Remove(pendingOrder);
                        pendingOrder.IsFilledOrCanceled = true;
                        type = OperationType.Execution;
                        // The filled position takes the pending order's id, replacing any id set
                        // above.
                        position.OrderId = pendingOrder.Id;
                    }
                    break;

                case ProtoOAExecutionType.OrderCancelled:
                    if (pendingOrder != null)
                    {
                        _account.PendingOrders.Remove(pendingOrder);
                        pendingOrder.IsFilledOrCanceled = true;
                        type = OperationType.Delete;
                    }

                    // Cancelling a stop-loss/take-profit order changes the position's protection,
                    // so the position is refreshed and Modify wins over Delete.
                    if (position != null && executionEvent.Order.OrderType == ProtoOAOrderType.StopLossTakeProfit)
                    {
                        position.Update(executionEvent.Position, position.Symbol);
                        type = OperationType.Modify;
                    }
                    break;

                case ProtoOAExecutionType.OrderAccepted:
                    // A stop-loss/take-profit order being accepted updates whichever of the
                    // position and pending order were found.
                    if (executionEvent.Order.OrderType == ProtoOAOrderType.StopLossTakeProfit)
                    {
                        if (position != null)
                        {
                            position.Update(executionEvent.Position, position.Symbol);
                            type = OperationType.Modify;
                        }

                        if (pendingOrder != null)
                        {
                            pendingOrder.Update(executionEvent.Order, symbol);
                            type = OperationType.Modify;
                        }
                    }
                    else if (executionEvent.Order.OrderStatus != ProtoOAOrderStatus.OrderStatusFilled
                        && executionEvent.Order.OrderType is ProtoOAOrderType.Limit or ProtoOAOrderType.Stop or ProtoOAOrderType.StopLimit)
                    {
                        pendingOrder = new PendingOrderModel(executionEvent.Order, symbol);
                        _account.PendingOrders.Add(pendingOrder);

                        type = OperationType.Open;
                    }
                    break;

                case ProtoOAExecutionType.OrderReplaced:
                    if (position != null)
                    {
                        position.Update(executionEvent.Position, position.Symbol);
                        type = OperationType.Modify;
                    }

                    if (pendingOrder != null)
                    {
                        pendingOrder.Update(executionEvent.Order, symbol);
                        type = OperationType.Modify;
                    }
                    break;

                case ProtoOAExecutionType.Swap:
                    if (position != null)
                    {
                        // A swap charge changes the position's figures, so the position is
                        // refreshed.
                        position.Update(executionEvent.Position, position.Symbol);
                        type = OperationType.Modify;
                    }
                    break;
            }

            // These channels are looked up by the event's own account id, unlike the tick path,
            // which uses the loaded account's id.
            if (position != null && _positionChannels.TryGetValue(executionEvent.CtidTraderAccountId, out var positionChannel))
            {
                positionChannel.Writer.TryWrite(new UpdatePositionModel
                {
                    Old = oldPosition,
                    New = PositionInfo.FromModel(position),
                    Type = type
                });
            }

            if (pendingOrder != null && _orderChannels.TryGetValue(executionEvent.CtidTraderAccountId, out var orderChannel))
            {
                orderChannel.Writer.TryWrite(new UpdatePendingOrderModel
                {
                    Old = oldOrder,
                    New = PendingOrderInfo.FromModel(pendingOrder),
                    Type = type
                });
            }
        }

        /// <summary>
        /// Order errors go only to the channel of the account named in the event.
        /// </summary>
        private void OnOrderErrorRes(ProtoOAOrderErrorEvent error)
        {
            if (!_errorsChannels.TryGetValue(error.CtidTraderAccountId, out var channel))
                return;

            // Each error is formatted as "Code: <code> | Description: <text>" and tagged with the
            // message type name.
            channel.Writer.TryWrite(new ErrorInfo("Code: " + error.ErrorCode + " | Description: " + error.Description, nameof(ProtoOAOrderErrorEvent)));
        }

        /// <summary>
        /// Account-level API errors are routed by account id in the same way.
        /// </summary>
        private void OnOaErrorRes(ProtoOAErrorRes error)
        {
            if (!_errorsChannels.TryGetValue(error.CtidTraderAccountId, out var channel))
                return;

            channel.Writer.TryWrite(new ErrorInfo("Code: " + error.ErrorCode + " | Description: " + error.Description, nameof(ProtoOAErrorRes)));
        }

        /// <summary>
        /// Generic errors carry no account id, so they are sent to every error channel.
        /// </summary>
        private void OnErrorRes(ProtoErrorRes error)
        {
            foreach (var channel in _errorsChannels.Values.ToArray())
            {
                channel.Writer.TryWrite(new ErrorInfo("Code: " + error.ErrorCode + " | Description: " + error.Description, nameof(ProtoErrorRes)));
            }
        }

        /// <summary>
        /// A fault in either stream is reported to every error channel with the exception's message
        /// and type name.
        /// </summary>
        private void OnStreamError(Exception ex)
        {
            foreach (var channel in _errorsChannels.Values.ToArray())
            {
                channel.Writer.TryWrite(new ErrorInfo(ex.Message, ex.GetType().Name));
            }
        }
        #endregion

        /// <summary>
        /// Subscriptions are disposed before the API so no handler runs on a disposed API; the maps
        /// are cleared without completing the channels.
        /// </summary>
        public void Dispose()
        {
            _subscribers.Dispose();
            Api.Dispose();
            _positionChannels.Clear();
            _orderChannels.Clear();
            _errorsChannels.Clear();
            _spotWait.Clear();
        }
    }
}
