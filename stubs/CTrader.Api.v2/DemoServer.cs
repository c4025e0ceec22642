// Stand-in for the broker's Open API server behind OpenClient: one in-memory account per client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CTrader.Api.v2.Auth;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace CTrader.Api.v2
{
    /// <summary>
    /// Answers the requests of one OpenClient from one account, seeded as:
    /// - account 2000001, login 7000001 on a demo host (2000002 / 7000002 on a live host); balance
    ///   10,000.00 USD; leverage 1:100; registered a year before the client was made;
    /// - assets 1 USD (deposit), 2 EUR, 3 GBP, 4 JPY;
    /// - symbols (lot size 100,000 units, min and step volume 0.01 lot, in cents):
    ///   1 EURUSD 1.08500/1.08510, 2 GBPUSD 1.27000/1.27015, 3 USDJPY 150.000/150.012, 4 EURGBP 0.85400/0.85412;
    /// - one position: id 1, EURUSD buy 0.10 lot at 1.08000, opened an hour before, no label, with its
    ///   opening order 1 and filled deal 1; no pending orders. New ids count on from 2.
    /// All state is touched only on the client's worker, one message at a time.
    /// </summary>
    public sealed class DemoServer
    {
        private const double RelativeScale = 100000;

        private static readonly Dictionary<Type, ProtoOAPayloadType> PayloadTypes = new Dictionary<Type, ProtoOAPayloadType>
        {
            [typeof(ProtoOAApplicationAuthReq)] = ProtoOAPayloadType.ProtoOaApplicationAuthReq,
            [typeof(ProtoOAAccountAuthReq)] = ProtoOAPayloadType.ProtoOaAccountAuthReq,
            [typeof(ProtoOARefreshTokenReq)] = ProtoOAPayloadType.ProtoOaRefreshTokenReq,
            [typeof(ProtoOAGetAccountListByAccessTokenReq)] = ProtoOAPayloadType.ProtoOaGetAccountListByAccessTokenReq,
            [typeof(ProtoOATraderReq)] = ProtoOAPayloadType.ProtoOaTraderReq,
            [typeof(ProtoOAAssetListReq)] = ProtoOAPayloadType.ProtoOaAssetListReq,
            [typeof(ProtoOASymbolsListReq)] = ProtoOAPayloadType.ProtoOaSymbolsListReq,
            [typeof(ProtoOASymbolByIdReq)] = ProtoOAPayloadType.ProtoOaSymbolByIdReq,
            [typeof(ProtoOASymbolsForConversionReq)] = ProtoOAPayloadType.ProtoOaSymbolsForConversionReq,
            [typeof(ProtoOAReconcileReq)] = ProtoOAPayloadType.ProtoOaReconcileReq,
            [typeof(ProtoOADealListReq)] = ProtoOAPayloadType.ProtoOaDealListReq,
            [typeof(ProtoOASubscribeSpotsReq)] = ProtoOAPayloadType.ProtoOaSubscribeSpotsReq,
            [typeof(ProtoOANewOrderReq)] = ProtoOAPayloadType.ProtoOaNewOrderReq,
            [typeof(ProtoOACancelOrderReq)] = ProtoOAPayloadType.ProtoOaCancelOrderReq,
            [typeof(ProtoOAAmendOrderReq)] = ProtoOAPayloadType.ProtoOaAmendOrderReq,
            [typeof(ProtoOAAmendPositionSLTPReq)] = ProtoOAPayloadType.ProtoOaAmendPositionSltpReq,
            [typeof(ProtoOAClosePositionReq)] = ProtoOAPayloadType.ProtoOaClosePositionReq
        };

        private readonly OpenClient _client;
        private readonly ProtoOATrader _trader;
        private readonly List<ProtoOAAsset> _assets = new List<ProtoOAAsset>();
        private readonly List<DemoSymbol> _symbols = new List<DemoSymbol>();
        private readonly List<ProtoOAPosition> _positions = new List<ProtoOAPosition>();
        private readonly List<ProtoOAOrder> _pendingOrders = new List<ProtoOAOrder>();
        private readonly List<ProtoOADeal> _deals = new List<ProtoOADeal>();
        private readonly HashSet<long> _spotSymbolIds = new HashSet<long>();
        private bool _isApplicationAuthorized;
        private bool _isAccountAuthorized;
        private long _lastId = 1;

        internal DemoServer(OpenClient client, bool isLive)
        {
            _client = client;
            IsLive = isLive;
            AccountId = isLive ? 2000002 : 2000001;
            TraderLogin = isLive ? 7000002 : 7000001;
            DateTimeOffset now = DateTimeOffset.UtcNow;

            // The account's figures are fixed here and change only through the trades this class
            // handles, whereas the broker's server reports the real account.
            _trader = new ProtoOATrader
            {
                CtidTraderAccountId = AccountId,
                Balance = 1000000,
                DepositAssetId = 1,
                TraderLogin = TraderLogin,
                LeverageInCents = 10000,
                RegistrationTimestamp = now.AddYears(-1).ToUnixTimeMilliseconds()
            };

            string[] assetNames = { "USD", "EUR", "GBP", "JPY" };
            for (int i = 0; i < assetNames.Length; i++)
            {
                _assets.Add(new ProtoOAAsset { AssetId = i + 1, Name = assetNames[i] });
            }

            AddSymbol(1, "EURUSD", 2, 1, 5, 4, 1.08500, 1.08510);
            AddSymbol(2, "GBPUSD", 3, 1, 5, 4, 1.27000, 1.27015);
            AddSymbol(3, "USDJPY", 1, 4, 3, 2, 150.000, 150.012);
            AddSymbol(4, "EURGBP", 2, 3, 5, 4, 0.85400, 0.85412);

            long openTime = now.AddHours(-1).ToUnixTimeMilliseconds();
            _positions.Add(new ProtoOAPosition
            {
                PositionId = 1,
                TradeData = new ProtoOATradeData { SymbolId = 1, Volume = 1000000, TradeSide = ProtoOATradeSide.Buy, OpenTimestamp = openTime },
                Price = 1.08000,
                Swap = 0,
                Commission = 0
            });
            _deals.Add(new ProtoOADeal
            {
                DealId = 1,
                OrderId = 1,
                PositionId = 1,
                SymbolId = 1,
                Volume = 1000000,
                TradeSide = ProtoOATradeSide.Buy,
                ExecutionPrice = 1.08000,
                ExecutionTimestamp = openTime,
                DealStatus = ProtoOADealStatus.Filled
            });
        }

        public long AccountId { get; }

        public long TraderLogin { get; }

        public bool IsLive { get; }

        /// <summary>
        /// Test hook: the trader places an order on this account from another application (the account id
        /// is filled in). Raises the execution events a server would, or a ProtoOAOrderErrorEvent; the task
        /// ends once they are emitted.
        /// </summary>
        public Task PlaceOrder(ProtoOANewOrderReq order)
        {
            ProtoOANewOrderReq copy = order.Clone();
            copy.CtidTraderAccountId = AccountId;
            return _client.Enqueue(() => Run(copy, () => NewOrder(copy)));
        }

        /// <summary>
        /// Test hook: the market moves a symbol's price. Emits a spot event if the symbol is subscribed, then
        /// fills the pending orders the new price triggers (stop loss and take profit are not watched).
        /// </summary>
        public Task SetPrice(long symbolId, double bid, double ask)
        {
            if (bid <= 0 || ask < bid)
            {
                throw new ArgumentException("Prices must be positive with ask not below bid.");
            }

            return _client.Enqueue(() => Run(null, () =>
            {
                DemoSymbol symbol = FindSymbol(symbolId);
                symbol.Bid = Math.Round(bid, symbol.Data.Digits);
                symbol.Ask = Math.Round(ask, symbol.Data.Digits);
                EmitSpot(symbol);
                TriggerPendingOrders();
            }));
        }

        internal void Handle(IMessage message, ProtoOAPayloadType payloadType)
        {
            Run(message, () =>
            {
                if (!PayloadTypes.TryGetValue(message.GetType(), out ProtoOAPayloadType expected))
                {
                    // Requests outside PayloadTypes, such as chart-bar or tick-data requests, are
                    // refused in this stub, while the broker's server answers them.
                    throw new RejectException("UNSUPPORTED_MESSAGE", message.Descriptor.Name + " is not a request this server answers.");
                }

                if (expected != payloadType)
                {
                    throw new RejectException("INVALID_REQUEST", $"Payload type {payloadType} does not match {message.Descriptor.Name}.");
                }

                if (!_isApplicationAuthorized && message is not ProtoOAApplicationAuthReq)
                {
                    throw new RejectException("CH_CLIENT_NOT_AUTHENTICATED", "The application is not authorized.");
                }

                long? accountId = GetAccountId(message);
                if (accountId != null && accountId != AccountId)
                {
                    throw new RejectException("CH_CTID_TRADER_ACCOUNT_NOT_FOUND", $"Account {accountId} is not on this server.");
                }

                if (accountId != null && !_isAccountAuthorized && message is not ProtoOAAccountAuthReq)
                {
                    throw new RejectException("CH_CTID_TRADER_ACCOUNT_NOT_AUTHORIZED", $"Account {accountId} is not authorized.");
                }

                Dispatch(message);
            });
        }

        private void Dispatch(IMessage message)
        {
            switch (message)
            {
                case ProtoOAApplicationAuthReq req:
                    // Any non-empty client id and secret are accepted here; the broker's server
                    // checks them against the registered application.
                    if (string.IsNullOrEmpty(req.ClientId) || string.IsNullOrEmpty(req.ClientSecret))
                    {
                        throw new RejectException("CH_CLIENT_AUTH_FAILURE", "Client id and secret are required.");
                    }

                    _isApplicationAuthorized = true;
                    _client.Emit(new ProtoOAApplicationAuthRes());
                    break;

                case ProtoOAAccountAuthReq req:
                    // Any non-empty access token authorizes the account here, whereas the broker's
                    // server accepts only a token that grants access to this account.
                    RequireToken(req.AccessToken);
                    _isAccountAuthorized = true;
                    _client.Emit(new ProtoOAAccountAuthRes { CtidTraderAccountId = AccountId });
                    break;

                case ProtoOARefreshTokenReq req:
                    // Any non-empty refresh token gets fresh random tokens here, while the
                    // broker's server accepts only a refresh token it issued.
                    if (string.IsNullOrEmpty(req.RefreshToken))
                    {
                        throw new RejectException("INVALID_REQUEST", "The refresh token is empty.");
                    }

                    _client.Emit(new ProtoOARefreshTokenRes { AccessToken = TokenFactory.NewToken(), RefreshToken = TokenFactory.NewToken(), ExpiresIn = TokenFactory.ExpiresInSeconds });
                    break;

                case ProtoOAGetAccountListByAccessTokenReq req:
                    RequireToken(req.AccessToken);
                    // The list always holds this one account, while the broker's server lists
                    // every account the token grants access to.
                    _client.Emit(new ProtoOAGetAccountListByAccessTokenRes
                    {
                        AccessToken = req.AccessToken,
                        CtidTraderAccount = { new ProtoOACtidTraderAccount { CtidTraderAccountId = (ulong)AccountId, IsLive = IsLive, TraderLogin = TraderLogin } }
                    });
                    break;

                case ProtoOATraderReq:
                    _client.Emit(new ProtoOATraderRes { CtidTraderAccountId = AccountId, Trader = _trader.Clone() });
                    break;

                case ProtoOAAssetListReq:
                    _client.Emit(new ProtoOAAssetListRes { CtidTraderAccountId = AccountId, Asset = { _assets.Select(a => a.Clone()) } });
                    break;

                case ProtoOASymbolsListReq:
                    _client.Emit(new ProtoOASymbolsListRes { CtidTraderAccountId = AccountId, Symbol = { _symbols.Select(s => s.Light.Clone()) } });
                    break;

                case ProtoOASymbolByIdReq req:
                    _client.Emit(new ProtoOASymbolByIdRes { CtidTraderAccountId = AccountId, Symbol = { req.SymbolId.Select(id => FindSymbol(id).Data.Clone()).ToList() } });
                    break;

                case ProtoOASymbolsForConversionReq req:
                    List<DemoSymbol> chain = FindConversionChain(req.FirstAssetId, req.LastAssetId)
                        ?? throw new RejectException("CONVERSION_CHAIN_NOT_FOUND", $"No symbols convert asset {req.FirstAssetId} into {req.LastAssetId}.");
                    _client.Emit(new ProtoOASymbolsForConversionRes { CtidTraderAccountId = AccountId, Symbol = { chain.Select(s => s.Light.Clone()) } });
                    break;

                case ProtoOAReconcileReq:
                    _client.Emit(new ProtoOAReconcileRes
                    {
                        CtidTraderAccountId = AccountId,
                        Position = { _positions.Select(p => p.Clone()) },
                        Order = { _pendingOrders.Select(o => o.Clone()) }
                    });
                    break;

                case ProtoOADealListReq req:
                    _client.Emit(new ProtoOADealListRes
                    {
                        CtidTraderAccountId = AccountId,
                        Deal =
                        {
                            _deals
                                .Where(d => (!req.HasFromTimestamp || d.ExecutionTimestamp >= req.FromTimestamp) && (!req.HasToTimestamp || d.ExecutionTimestamp <= req.ToTimestamp))
                                .Select(d => d.Clone())
                        }
                    });
                    break;

                case ProtoOASubscribeSpotsReq req:
                    List<DemoSymbol> symbols = req.SymbolId.Select(FindSymbol).ToList();
                    _client.Emit(new ProtoOASubscribeSpotsRes { CtidTraderAccountId = AccountId });
                    foreach (DemoSymbol symbol in symbols)
                    {
                        _spotSymbolIds.Add(symbol.Light.SymbolId);
                        EmitSpot(symbol);
                    }

                    break;

                case ProtoOANewOrderReq req:
                    NewOrder(req);
                    break;

                case ProtoOACancelOrderReq req:
                    ProtoOAOrder cancelled = FindPendingOrder(req.OrderId);
                    _pendingOrders.Remove(cancelled);
                    cancelled.OrderStatus = ProtoOAOrderStatus.OrderStatusCancelled;
                    EmitExecution(ProtoOAExecutionType.OrderCancelled, cancelled, null, null);
                    break;

                case ProtoOAAmendOrderReq req:
                    AmendOrder(req);
                    break;

                case ProtoOAAmendPositionSLTPReq req:
                    AmendPosition(req);
                    break;

                case ProtoOAClosePositionReq req:
                    ProtoOAPosition position = FindPosition(req.PositionId);
                    if (req.Volume > position.TradeData.Volume)
                    {
                        throw new RejectException("TRADING_BAD_VOLUME", $"Position {req.PositionId} holds only {position.TradeData.Volume}.");
                    }

                    RequireVolume(FindSymbol(position.TradeData.SymbolId), req.Volume);
                    ClosePosition(position, req.Volume);
                    break;
            }
        }

        #region Trading
        private void NewOrder(ProtoOANewOrderReq req)
        {
            DemoSymbol symbol = FindSymbol(req.SymbolId);
            // Only the symbol, volume, side and order type are checked before filling. Unlike the
            // broker's server, this stub checks neither free margin nor market hours, so an order
            // of any size fills at any time.
            RequireVolume(symbol, req.Volume);
            if (!req.HasTradeSide || !req.HasOrderType)
            {
                throw new RejectException("INVALID_REQUEST", "Trade side and order type are required.");
            }

            ProtoOAOrder order = new ProtoOAOrder
            {
                OrderId = ++_lastId,
                OrderType = req.OrderType,
                OrderStatus = ProtoOAOrderStatus.OrderStatusAccepted,
                TradeData = new ProtoOATradeData
                {
                    SymbolId = req.SymbolId,
                    Volume = req.Volume,
                    TradeSide = req.TradeSide,
                    OpenTimestamp = Now(),
                    Label = req.Label,
                    Comment = req.Comment
                }
            };
            CopyProtection(req, order);

            switch (req.OrderType)
            {
                case ProtoOAOrderType.Market:
                case ProtoOAOrderType.MarketRange:
                    double price = MarketPrice(symbol, req.TradeSide);
                    if (req.OrderType == ProtoOAOrderType.MarketRange
                        && (!req.HasBaseSlippagePrice || Math.Abs(price - req.BaseSlippagePrice) > req.SlippageInPoints * Math.Pow(10, -symbol.Data.Digits)))
                    {
                        throw new RejectException("TRADING_BAD_PRICE", $"Price {price} is outside the market range.");
                    }

                    if (req.HasPositionId)
                    {
                        order.PositionId = req.PositionId;
                    }

                    Fill(order, price);
                    break;

                case ProtoOAOrderType.Limit:
                case ProtoOAOrderType.Stop:
                case ProtoOAOrderType.StopLimit:
                    bool needsLimit = req.OrderType != ProtoOAOrderType.Stop;
                    bool needsStop = req.OrderType != ProtoOAOrderType.Limit;
                    if ((needsLimit && !req.HasLimitPrice) || (needsStop && !req.HasStopPrice))
                    {
                        throw new RejectException("INVALID_REQUEST", $"A {req.OrderType} order needs its price.");
                    }

                    if (needsLimit)
                    {
                        order.LimitPrice = req.LimitPrice;
                    }

                    if (needsStop)
                    {
                        order.StopPrice = req.StopPrice;
                    }

                    // The expiration is only stored: nothing in this stub cancels a pending order
                    // once it passes, although the broker's server expires such orders.
                    if (req.HasExpirationTimestamp)
                    {
                        order.ExpirationTimestamp = req.ExpirationTimestamp;
                    }

                    _pendingOrders.Add(order);
                    EmitExecution(ProtoOAExecutionType.OrderAccepted, order, null, null);
                    TriggerPendingOrders();
                    break;

                default:
                    throw new RejectException("INVALID_REQUEST", $"Order type {req.OrderType} cannot be placed.");
            }
        }

        private static void CopyProtection(ProtoOANewOrderReq req, ProtoOAOrder order)
        {
            if (req.HasStopLoss)
            {
                order.StopLoss = req.StopLoss;
            }
            else if (req.HasRelativeStopLoss)
            {
                order.RelativeStopLoss = req.RelativeStopLoss;
            }

            if (req.HasTakeProfit)
            {
                order.TakeProfit = req.TakeProfit;
            }
            else if (req.HasRelativeTakeProfit)
            {
                order.RelativeTakeProfit = req.RelativeTakeProfit;
            }
        }

        /// <summary>
        /// Fills a market order or a triggered pending order at price: opens a position, or adds the volume
        /// to order.PositionId when set (same side), and records the deal.
        /// </summary>
        private void Fill(ProtoOAOrder order, double price)
        {
            ProtoOATradeData trade = order.TradeData;
            int digits = FindSymbol(trade.SymbolId).Data.Digits;
            ProtoOAPosition position;

            if (order.HasPositionId)
            {
                position = FindPosition(order.PositionId);
                if (position.TradeData.TradeSide != trade.TradeSide)
                {
                    throw new RejectException("INVALID_REQUEST", $"Position {order.PositionId} is on the other side.");
                }

                long volume = position.TradeData.Volume + trade.Volume;
                position.Price = Math.Round((position.Price * position.TradeData.Volume + price * trade.Volume) / volume, digits);
                position.TradeData.Volume = volume;
            }
            else
            {
                double sign = trade.TradeSide == ProtoOATradeSide.Buy ? 1 : -1;
                position = new ProtoOAPosition
                {
                    PositionId = ++_lastId,
                    TradeData = new ProtoOATradeData
                    {
                        SymbolId = trade.SymbolId,
                        Volume = trade.Volume,
                        TradeSide = trade.TradeSide,
                        OpenTimestamp = Now(),
                        Label = trade.Label,
                        Comment = trade.Comment
                    },
                    Price = price,
                    Swap = 0,
                    Commission = 0
                };

                if (order.HasStopLoss || order.HasRelativeStopLoss)
                {
                    position.StopLoss = order.HasStopLoss ? order.StopLoss : Math.Round(price - sign * order.RelativeStopLoss / RelativeScale, digits);
                }

                if (order.HasTakeProfit || order.HasRelativeTakeProfit)
                {
                    position.TakeProfit = order.HasTakeProfit ? order.TakeProfit : Math.Round(price + sign * order.RelativeTakeProfit / RelativeScale, digits);
                }

                _positions.Add(position);
                order.PositionId = position.PositionId;
            }

            order.OrderStatus = ProtoOAOrderStatus.OrderStatusFilled;
            order.ExecutionPrice = price;
            EmitExecution(ProtoOAExecutionType.OrderFilled, order, position, AddDeal(order, price));
        }

        /// <summary>
        /// Closes volume of the position at the market, books the profit into the balance and records the deal;
        /// a position brought to volume 0 leaves the account.
        /// </summary>
        private void ClosePosition(ProtoOAPosition position, long volume)
        {
            DemoSymbol symbol = FindSymbol(position.TradeData.SymbolId);
            ProtoOATradeSide side = position.TradeData.TradeSide == ProtoOATradeSide.Buy ? ProtoOATradeSide.Sell : ProtoOATradeSide.Buy;
            double price = MarketPrice(symbol, side);
            ProtoOAOrder order = new ProtoOAOrder
            {
                OrderId = ++_lastId,
                OrderType = ProtoOAOrderType.Market,
                OrderStatus = ProtoOAOrderStatus.OrderStatusFilled,
                PositionId = position.PositionId,
                ExecutionPrice = price,
                TradeData = new ProtoOATradeData
                {
                    SymbolId = symbol.Light.SymbolId,
                    Volume = volume,
                    TradeSide = side,
                    OpenTimestamp = Now(),
                    Label = position.TradeData.Label,
                    Comment = position.TradeData.Comment
                }
            };

            // Volume is in cents of the base asset; the profit comes in the quote asset.
            double sign = position.TradeData.TradeSide == ProtoOATradeSide.Buy ? 1 : -1;
            double profit = (price - position.Price) * sign * volume / 100;
            _trader.Balance += (long)Math.Round(ToDepositAsset(profit, symbol.Light.QuoteAssetId) * 100);

            position.TradeData.Volume -= volume;
            if (position.TradeData.Volume == 0)
            {
                _positions.Remove(position);
            }

            EmitExecution(ProtoOAExecutionType.OrderFilled, order, position, AddDeal(order, price));
        }

        private void AmendOrder(ProtoOAAmendOrderReq req)
        {
            ProtoOAOrder order = FindPendingOrder(req.OrderId);
            if ((req.HasLimitPrice && order.OrderType == ProtoOAOrderType.Stop) || (req.HasStopPrice && order.OrderType == ProtoOAOrderType.Limit))
            {
                throw new RejectException("INVALID_REQUEST", $"A {order.OrderType} order has no such price.");
            }

            if (req.HasVolume)
            {
                RequireVolume(FindSymbol(order.TradeData.SymbolId), req.Volume);
                order.TradeData.Volume = req.Volume;
            }

            if (req.HasLimitPrice)
            {
                order.LimitPrice = req.LimitPrice;
            }

            if (req.HasStopPrice)
            {
                order.StopPrice = req.StopPrice;
            }

            if (req.HasExpirationTimestamp)
            {
                order.ExpirationTimestamp = req.ExpirationTimestamp;
            }

            if (req.HasStopLoss)
            {
                order.ClearRelativeStopLoss();
                order.StopLoss = req.StopLoss;
            }

            if (req.HasTakeProfit)
            {
                order.ClearRelativeTakeProfit();
                order.TakeProfit = req.TakeProfit;
            }

            EmitExecution(ProtoOAExecutionType.OrderReplaced, order, null, null);
            TriggerPendingOrders();
        }

        /// <summary>
        /// The request states the whole protection: a level left out is removed.
        /// </summary>
        private void AmendPosition(ProtoOAAmendPositionSLTPReq req)
        {
            ProtoOAPosition position = FindPosition(req.PositionId);
            position.ClearStopLoss();
            position.ClearTakeProfit();
            if (req.HasStopLoss)
            {
                position.StopLoss = req.StopLoss;
            }

            if (req.HasTakeProfit)
            {
                position.TakeProfit = req.TakeProfit;
            }

            ProtoOAOrder order = new ProtoOAOrder
            {
                OrderId = ++_lastId,
                OrderType = ProtoOAOrderType.StopLossTakeProfit,
                OrderStatus = ProtoOAOrderStatus.OrderStatusAccepted,
                PositionId = position.PositionId,
                TradeData = new ProtoOATradeData
                {
                    SymbolId = position.TradeData.SymbolId,
                    Volume = position.TradeData.Volume,
                    TradeSide = position.TradeData.TradeSide == ProtoOATradeSide.Buy ? ProtoOATradeSide.Sell : ProtoOATradeSide.Buy,
                    OpenTimestamp = Now(),
                    Label = position.TradeData.Label,
                    Comment = position.TradeData.Comment
                }
            };
            if (position.HasStopLoss)
            {
                order.StopLoss = position.StopLoss;
            }

            if (position.HasTakeProfit)
            {
                order.TakeProfit = position.TakeProfit;
            }

            EmitExecution(ProtoOAExecutionType.OrderReplaced, order, position, null);
        }

        private void TriggerPendingOrders()
        {
            foreach (ProtoOAOrder order in _pendingOrders.ToList())
            {
                DemoSymbol symbol = FindSymbol(order.TradeData.SymbolId);
                bool isBuy = order.TradeData.TradeSide == ProtoOATradeSide.Buy;
                bool isHit = order.OrderType == ProtoOAOrderType.Limit
                    ? (isBuy ? symbol.Ask <= order.LimitPrice : symbol.Bid >= order.LimitPrice)
                    : (isBuy ? symbol.Ask >= order.StopPrice : symbol.Bid <= order.StopPrice);

                if (isHit)
                {
                    _pendingOrders.Remove(order);
                    Fill(order, MarketPrice(symbol, order.TradeData.TradeSide));
                }
            }
        }

        private ProtoOADeal AddDeal(ProtoOAOrder order, double price)
        {
            ProtoOADeal deal = new ProtoOADeal
            {
                DealId = ++_lastId,
                OrderId = order.OrderId,
                PositionId = order.PositionId,
                SymbolId = order.TradeData.SymbolId,
                Volume = order.TradeData.Volume,
                TradeSide = order.TradeData.TradeSide,
                ExecutionPrice = price,
                ExecutionTimestamp = Now(),
                DealStatus = ProtoOADealStatus.Filled
            };
            _deals.Add(deal);
            return deal;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Runs one piece of work; a rejection or a fault becomes the error answer of the message (an
        /// order error for trading requests and hooks, else an account or protocol error).
        /// </summary>
        private void Run(IMessage message, Action work)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                string code = ex is RejectException reject ? reject.Code : "INTERNAL_ERROR";
                long? accountId = message == null ? null : GetAccountId(message);

                if (message == null || message is ProtoOANewOrderReq or ProtoOACancelOrderReq or ProtoOAAmendOrderReq or ProtoOAAmendPositionSLTPReq or ProtoOAClosePositionReq)
                {
                    _client.Emit(new ProtoOAOrderErrorEvent { CtidTraderAccountId = accountId ?? AccountId, ErrorCode = code, Description = ex.Message });
                }
                else if (accountId != null)
                {
                    _client.Emit(new ProtoOAErrorRes { CtidTraderAccountId = accountId.Value, ErrorCode = code, Description = ex.Message });
                }
                else
                {
                    _client.Emit(new ProtoErrorRes { ErrorCode = code, Description = ex.Message });
                }
            }
        }

        private static long? GetAccountId(IMessage message)
        {
            FieldDescriptor field = message.Descriptor.FindFieldByName("ctid_trader_account_id");
            return field == null ? null : (long)field.Accessor.GetValue(message);
        }

        private static void RequireToken(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                throw new RejectException("CH_ACCESS_TOKEN_INVALID", "The access token is empty.");
            }
        }

        private static void RequireVolume(DemoSymbol symbol, long volume)
        {
            if (volume < symbol.Data.MinVolume || volume % symbol.Data.StepVolume != 0)
            {
                throw new RejectException("TRADING_BAD_VOLUME", $"Volume {volume} is below {symbol.Data.MinVolume} or not a multiple of {symbol.Data.StepVolume}.");
            }
        }

        private static double MarketPrice(DemoSymbol symbol, ProtoOATradeSide side) => side == ProtoOATradeSide.Buy ? symbol.Ask : symbol.Bid;

        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private DemoSymbol FindSymbol(long symbolId)
        {
            return _symbols.FirstOrDefault(s => s.Light.SymbolId == symbolId)
                ?? throw new RejectException("SYMBOL_NOT_FOUND", $"Symbol {symbolId} is not on the account.");
        }

        private ProtoOAPosition FindPosition(long positionId)
        {
            return _positions.FirstOrDefault(p => p.PositionId == positionId)
                ?? throw new RejectException("POSITION_NOT_FOUND", $"Position {positionId} is not open.");
        }

        private ProtoOAOrder FindPendingOrder(long orderId)
        {
            return _pendingOrders.FirstOrDefault(o => o.OrderId == orderId)
                ?? throw new RejectException("ORDER_NOT_FOUND", $"Order {orderId} is not pending.");
        }

        /// <summary>
        /// The symbols that lead from one asset to another, in path order (fewest steps), or null if none do.
        /// </summary>
        private List<DemoSymbol> FindConversionChain(long fromAssetId, long toAssetId)
        {
            Dictionary<long, (long Asset, DemoSymbol Symbol)> cameFrom = new Dictionary<long, (long, DemoSymbol)> { [fromAssetId] = (fromAssetId, null) };
            Queue<long> queue = new Queue<long>(new[] { fromAssetId });

            while (queue.Count > 0 && !cameFrom.ContainsKey(toAssetId))
            {
                long asset = queue.Dequeue();
                foreach (DemoSymbol symbol in _symbols)
                {
                    long other = symbol.Light.BaseAssetId == asset ? symbol.Light.QuoteAssetId
                        : symbol.Light.QuoteAssetId == asset ? symbol.Light.BaseAssetId
                        : asset;

                    if (!cameFrom.ContainsKey(other))
                    {
                        cameFrom[other] = (asset, symbol);
                        queue.Enqueue(other);
                    }
                }
            }

            if (!cameFrom.ContainsKey(toAssetId))
            {
                return null;
            }

            List<DemoSymbol> chain = new List<DemoSymbol>();
            for (long asset = toAssetId; asset != fromAssetId; asset = cameFrom[asset].Asset)
            {
                chain.Insert(0, cameFrom[asset].Symbol);
            }

            return chain;
        }

        private double ToDepositAsset(double amount, long assetId)
        {
            long asset = assetId;
            List<DemoSymbol> chain = FindConversionChain(assetId, _trader.DepositAssetId)
                ?? throw new RejectException("CONVERSION_CHAIN_NOT_FOUND", $"No symbols convert asset {assetId} into the deposit asset.");

            foreach (DemoSymbol symbol in chain)
            {
                bool isBase = symbol.Light.BaseAssetId == asset;
                amount = isBase ? amount * symbol.Bid : amount / symbol.Ask;
                asset = isBase ? symbol.Light.QuoteAssetId : symbol.Light.BaseAssetId;
            }

            return amount;
        }

        private void EmitSpot(DemoSymbol symbol)
        {
            if (_spotSymbolIds.Contains(symbol.Light.SymbolId))
            {
                _client.Emit(new ProtoOASpotEvent
                {
                    CtidTraderAccountId = AccountId,
                    SymbolId = symbol.Light.SymbolId,
                    Bid = (ulong)Math.Round(symbol.Bid * RelativeScale),
                    Ask = (ulong)Math.Round(symbol.Ask * RelativeScale)
                });
            }
        }

        private void EmitExecution(ProtoOAExecutionType type, ProtoOAOrder order, ProtoOAPosition position, ProtoOADeal deal)
        {
            _client.Emit(new ProtoOAExecutionEvent
            {
                CtidTraderAccountId = AccountId,
                ExecutionType = type,
                Order = order.Clone(),
                Position = position?.Clone(),
                Deal = deal?.Clone()
            });
        }

        private void AddSymbol(long id, string name, long baseAssetId, long quoteAssetId, int digits, int pipPosition, double bid, double ask)
        {
            _symbols.Add(new DemoSymbol
            {
                Light = new ProtoOALightSymbol { SymbolId = id, SymbolName = name, BaseAssetId = baseAssetId, QuoteAssetId = quoteAssetId },
                Data = new ProtoOASymbol
                {
                    SymbolId = id,
                    Digits = digits,
                    PipPosition = pipPosition,
                    LotSize = 10000000,
                    MinVolume = 100000,
                    StepVolume = 100000,
                    CommissionType = ProtoOACommissionType.UsdPerMillionUsd
                },
                Bid = bid,
                Ask = ask
            });
        }
        #endregion

        private sealed class DemoSymbol
        {
            public ProtoOALightSymbol Light;
            public ProtoOASymbol Data;
            public double Bid;
            public double Ask;
        }

        private sealed class RejectException : Exception
        {
            public RejectException(string code, string message) : base(message)
            {
                Code = code;
            }

            public string Code { get; }
        }
    }
}
