/*
 * Turns receiver task files into cTrader Open API requests for the session's account. SendOrder
 * matches each task to a live position or pending order whose label equals the task's ticket. For
 * a match it sends, by task type, a partial open, partial close, SL/TP amend, close, order amend
 * or cancel. With no match it creates a market position or a pending order. While a market
 * creation waits for its execution event, later tasks for that ticket are held in a per-ticket
 * queue and replayed after the fill. The position and order update callbacks do nothing.
 */
using Common.Logger;
using CTrader.Api.v2;
using CTrader.Api.v2.Helpers;
using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Trading;
using CTrader.Lib.v2.Trading.Request;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace CTrader.Lib.v2.Interaction.Receiver
{
    /// <summary>
    /// Only the receiver role is handled here; the subscribe delegate is passed on unchanged to the
    /// base interactor.
    /// </summary>
    public class ReceiverInteractor : BaseInteractor, IReceiverOrderInformer
    {
        /// <summary>
        /// Per-ticket holding queues. A key exists only between PositionCreate sending a new market
        /// position and the first fill, rejection or cancellation event carrying that ticket as
        /// label.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentQueue<ReceiverTaskFileModel>> _taskQueue =
            new ConcurrentDictionary<string, ConcurrentQueue<ReceiverTaskFileModel>>();

        public ReceiverInteractor(Func<OpenClient, System.Collections.Generic.IEnumerable<IDisposable>> subscribe)
            : base(Common.Primitives.Enums.RoleType.Receiver, subscribe)
        {
        }

        public Task SendOrder(ReceiverTaskFileModel task)
        {
            // While a market creation for this ticket is unconfirmed, the task is only queued.
            // AddToQueue replays it after the fill, or drops it on rejection or cancellation.
            if (_taskQueue.ContainsKey(task.Ticket))
            {
                _taskQueue[task.Ticket].Enqueue(task);

                return Task.CompletedTask;
            }

            // Positions take priority over pending orders with the same label, because the
            // position lookup comes first.
            OpenClient client = Service.Api.GetClient(Session.Account.IsLive);

            PositionModel position = Session.Account.Positions.FirstOrDefault(p => p.Label == task.Ticket);
            PendingOrderModel pendingOrder;

            if (position != null)
            {
                // Task volume is in lots and the API expects units, so it is scaled by the
                // symbol's lot size and truncated. For example, lot size 100000 and 0.25 lots give
                // 25000.
                long volume = (long)(position.Symbol.Data.LotSize * task.Volume);

                switch (task.Type)
                {
                    case TaskType.PartialOpen:
                        Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(PositionPartialOpen)}, volume = {task.Volume}");
                        PositionPartialOpen(position, volume, client);
                        break;
                    case TaskType.PartialClose:
                        Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(PositionPartialClose)}, volume = {task.Volume}");
                        PositionPartialClose(position.Id, volume, client);
                        break;
                    case TaskType.Modify:
                        if (task.BeforeModify(position.StopLossInPrice, position.TakeProfitInPrice, out string before_modify_message))
                        {
                            Logger.Warning(Session.Info.TerminalName, LoggerTag.CT_Modifying, before_modify_message);
                        }

                        Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(PositionModify)}, sl = {task.StopLoss}, tp = {task.TakeProfit}");
                        PositionModify(task, position.Id, client);
                        break;
                    case TaskType.Delete:
                        Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(PositionDelete)}");
                        // Delete closes the position's whole current volume; the task's volume is
                        // ignored here.
                        PositionDelete(position.Id, position.Volume, client);
                        break;
                    default:
                        Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Task, "Position is not null, Task skipped!");
                        break;
                }

                return Task.CompletedTask;
            }

            // When the ticket matches no position and the task is a market operation, it is
            // treated as a new position. A Modify or Delete for an unknown ticket is not caught
            // here if IsMarket accepts it.
            if (task.IsMarket())
            {
                Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(PositionCreate)}, symbol = {task.SymbolName} type = {task.Operation}, volume = {task.Volume}, sl = {task.StopLoss}, tp = {task.TakeProfit}");
                PositionCreate(task, client);

                return Task.CompletedTask;
            }

            // Pending orders are looked up only after the market-creation branch. A market task
            // whose position is not yet visible is therefore never routed to a pending order.
            pendingOrder = Session.Account.PendingOrders.FirstOrDefault(p => p.Label == task.Ticket);

            if (pendingOrder != null)
            {
                long volume = (long)(pendingOrder.Symbol.Data.LotSize * task.Volume);

                switch (task.Type)
                {
                    case TaskType.Modify:
                        if (task.BeforeModify(pendingOrder.StopLossInPrice, pendingOrder.TakeProfitInPrice, out string before_modify_message))
                        {
                            Logger.Warning(Session.Info.TerminalName, LoggerTag.CT_Modifying, before_modify_message);
                        }

                        Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(OrderModify)}, type = {task.Operation}, price = {task.Price}, volume = {task.Volume}, sl = {task.StopLoss}, tp = {task.TakeProfit}");
                        // Operation is replaced with the live order's side and kind, since
                        // OrderModify picks a stop or limit price from the task. For example, a
                        // Sell Limit order gives "SELL_LIMIT".
                        task.Operation = pendingOrder.TradeData.TradeSide switch
                        {
                            ProtoOATradeSide.Buy => pendingOrder.Type switch
                            {
                                PendingOrderType.Limit => "BUY_LIMIT",
                                PendingOrderType.Stop => "BUY_STOP",
                                _ => string.Empty
                            },
                            ProtoOATradeSide.Sell => pendingOrder.Type switch
                            {
                                PendingOrderType.Limit => "SELL_LIMIT",
                                PendingOrderType.Stop => "SELL_STOP",
                                _ => string.Empty
                            },
                            _ => string.Empty
                        };

                        // A side or order kind outside buy/sell and limit/stop leaves Operation
                        // empty, and the amend is not sent.
                        if (string.IsNullOrEmpty(task.Operation))
                        {
                            Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Task, $"Error: side = {pendingOrder.TradeData.TradeSide}, type = {pendingOrder.Type}, Task skipped!");
                            break;
                        }

                        OrderModify(task, pendingOrder.Id, volume, client);
                        break;
                    case TaskType.Delete:
                        Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(OrderDelete)}");
                        OrderDelete(pendingOrder.Id, client);
                        break;
                    default:
                        Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Task, "Order is not null, Task skipped!");
                        break;
                }

                return Task.CompletedTask;
            }

            // PositionCreate and OrderCreate throw when the symbol name is unknown. Because
            // SendOrder is not async, that exception reaches the caller directly rather than as a
            // faulted task.
            if (task.IsPending())
            {
                Logger.Info(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} is being processed: {nameof(OrderCreate)}, symbol = {task.SymbolName}, type = {task.Operation}, price = {task.Price}, volume = {task.Volume}, sl = {task.StopLoss}, tp = {task.TakeProfit}, expire = {DateTimeOffset.FromUnixTimeSeconds(task.ExpirationTime)}");
                OrderCreate(task);

                return Task.CompletedTask;
            }

            Logger.Warning(Session.Info.TerminalName, LoggerTag.CT_Task, $"Ticket {task.Ticket} not found, Task skipped!");

            return Task.CompletedTask;
        }

        #region Position
        #region volume
        /// <summary>
        /// Sends a market order carrying the existing position's id, symbol and side, with the
        /// scaled volume.
        /// </summary>
        private void PositionPartialOpen(PositionModel position, long volume, OpenClient client)
        {
            ProtoOANewOrderReq req = new ProtoOANewOrderReq
            {
                CtidTraderAccountId = Session.Account.Id,
                PositionId = position.Id,
                SymbolId = position.Symbol.Id,
                Volume = volume,
                TradeSide = position.TradeSide,
                OrderType = ProtoOAOrderType.Market
            };

            Service.Api.EnqueueMessage(req, ProtoOAPayloadType.ProtoOaNewOrderReq, client);
        }

        /// <summary>
        /// Closes only the given part of the position, in API volume units.
        /// </summary>
        private void PositionPartialClose(long positionId, long volume, OpenClient client)
        {
            ProtoOAClosePositionReq req = new ProtoOAClosePositionReq
            {
                CtidTraderAccountId = Session.Account.Id,
                PositionId = positionId,
                Volume = volume
            };

            Service.Api.EnqueueMessage(req, ProtoOAPayloadType.ProtoOaClosePositionReq, client);
        }
        #endregion

        #region StopLoss and TakeProfit
        private void PositionModify(ReceiverTaskFileModel task, long positionId, OpenClient client)
        {
            ProtoOAAmendPositionSLTPReq req = new ProtoOAAmendPositionSLTPReq
            {
                CtidTraderAccountId = Session.Account.Id,
                PositionId = positionId
            };

            // A zero stop loss or take profit in the task leaves that field unset in the request.
            if (task.StopLoss != 0)
            {
                req.StopLoss = task.StopLoss;
            }

            if (task.TakeProfit != 0)
            {
                req.TakeProfit = task.TakeProfit;
            }

            Service.Api.EnqueueMessage(req, ProtoOAPayloadType.ProtoOaAmendPositionSltpReq, client);
        }
        #endregion

        #region deleting a position
        private void PositionDelete(long positionId, long volume, OpenClient client)
        {
            ProtoOAClosePositionReq req = new ProtoOAClosePositionReq
            {
                CtidTraderAccountId = Session.Account.Id,
                PositionId = positionId,
                Volume = volume
            };

            Service.Api.EnqueueMessage(req, ProtoOAPayloadType.ProtoOaClosePositionReq, client);
        }
        #endregion

        #region creating a position
        /// <summary>
        /// Builds the new market position through Service rather than sending a raw request on the
        /// client.
        /// </summary>
        private void PositionCreate(ReceiverTaskFileModel task, OpenClient client)
        {
            SymbolModel symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == task.SymbolName);

            if (symbol == null)
            {
                throw new Exception($"Symbol {task.SymbolName} not found");
            }

            // The queue and subscription are set up before the order is sent, so any task for the
            // same ticket that arrives before the fill is queued. An execution event for this
            // ticket is also caught even if it comes quickly.
            AddToQueue(task.Ticket, client);

            NewPositionRequest request = new NewPositionRequest
            {
                SymbolId = symbol.Id,
                Comment = task.Comment,
                Label = task.Ticket,
                Direction = task.Operation.Contains("BUY") ? "Buy" : "Sell",
                Volume = task.Volume,
                HasStopLoss = task.StopLoss != 0,
                StopLoss = (long)symbol.Data.GetPipsFromPrice(Math.Abs(task.StopLoss - task.Price)),
                HasTakeProfit = task.TakeProfit != 0,
                TakeProfit = (long)symbol.Data.GetPipsFromPrice(Math.Abs(task.TakeProfit - task.Price))
            };

            Service.CreateNewMarketOrder(request);
        }

        /// <summary>
        /// TryAdd leaves an existing queue in place, so repeated calls for one ticket keep the
        /// already queued tasks. Each call still adds its own subscription.
        /// </summary>
        private void AddToQueue(string ticket, OpenClient client)
        {
            _taskQueue.TryAdd(ticket, new ConcurrentQueue<ReceiverTaskFileModel>());

            IDisposable disposable = null;

            disposable = client
                .OfType<ProtoOAExecutionEvent>()
                .Where(@event => (@event.ExecutionType == ProtoOAExecutionType.OrderFilled || @event.ExecutionType == ProtoOAExecutionType.OrderRejected || @event.ExecutionType == ProtoOAExecutionType.OrderCancelled) && @event.Order?.TradeData?.Label == ticket)
                .Subscribe(async @event =>
                {
                    // TryRemove runs first for every matching event, so the queue is discarded on
                    // rejection or cancellation as well. Its tasks are replayed only after
                    // OrderFilled.
                    if (_taskQueue.TryRemove(ticket, out ConcurrentQueue<ReceiverTaskFileModel> queue) && @event.ExecutionType == ProtoOAExecutionType.OrderFilled && queue?.IsEmpty == false)
                    {
                        // Replay starts 100 ms after the fill event.
                        await Task.Delay(100);

                        // The ticket's key is already removed, so each replayed task skips the
                        // queueing check in SendOrder and goes through the normal position and
                        // order lookup.
                        while (queue.TryDequeue(out ReceiverTaskFileModel task))
                        {
                            await SendOrder(task);
                        }
                    }

                    // One-shot subscription: disposed after the first matching fill, rejection or cancellation.
                    disposable?.Dispose();
                });
        }
        #endregion
        #endregion

        #region Order
        #region order modify
        /// <summary>
        /// Only non-zero task fields are copied, so zero means leave unchanged. Volume uses the
        /// value already scaled to units by SendOrder.
        /// </summary>
        private void OrderModify(ReceiverTaskFileModel task, long orderId, long volume, OpenClient client)
        {
            ProtoOAAmendOrderReq req = new ProtoOAAmendOrderReq
            {
                CtidTraderAccountId = Session.Account.Id,
                OrderId = orderId
            };

            if (task.Volume != 0)
            {
                req.Volume = volume;
            }

            if (task.StopLoss != 0)
            {
                req.StopLoss = task.StopLoss;
            }

            if (task.TakeProfit != 0)
            {
                req.TakeProfit = task.TakeProfit;
            }

            // The task's price becomes StopPrice or LimitPrice depending on the order kind written
            // into Operation just before this call.
            if (task.Price != 0 && task.IsStop())
            {
                req.StopPrice = task.Price;
            }

            if (task.Price != 0 && task.IsLimit())
            {
                req.LimitPrice = task.Price;
            }

            if (task.ExpirationTime != 0)
            {
                // Task expiration is in Unix seconds, while the request takes milliseconds. For
                // example, 60 becomes 60000.
                req.ExpirationTimestamp = DateTimeOffset.FromUnixTimeSeconds(task.ExpirationTime).ToUnixTimeMilliseconds();
            }

            Service.Api.EnqueueMessage(req, ProtoOAPayloadType.ProtoOaAmendOrderReq, client);
        }
        #endregion

        #region order deletion
        private void OrderDelete(long orderId, OpenClient client)
        {
            ProtoOACancelOrderReq req = new ProtoOACancelOrderReq
            {
                CtidTraderAccountId = Session.Account.Id,
                OrderId = orderId
            };

            Service.Api.EnqueueMessage(req, ProtoOAPayloadType.ProtoOaCancelOrderReq, client);
        }
        #endregion

        #region order placement
        /// <summary>
        /// Unlike PositionCreate, no holding queue is opened here, so tasks for this ticket are
        /// processed immediately even before the order appears.
        /// </summary>
        private void OrderCreate(ReceiverTaskFileModel task)
        {
            SymbolModel symbol = Session.Account.Symbols.FirstOrDefault(s => s.Name == task.SymbolName);

            if (symbol == null)
            {
                throw new Exception($"Symbol {task.SymbolName} not found");
            }

            NewPendingOrderRequest request = new NewPendingOrderRequest
            {
                SymbolId = symbol.Id,
                Comment = task.Comment,
                Label = task.Ticket,
                Direction = task.Operation.Contains("BUY") ? "Buy" : "Sell",
                Type = task.Operation.EndsWith("LIMIT") ? "Limit" : "Stop",
                Volume = task.Volume,
                HasStopLoss = task.StopLoss != 0,
                StopLoss = (long)symbol.Data.GetPipsFromPrice(Math.Abs(task.StopLoss - task.Price)),
                HasTakeProfit = task.TakeProfit != 0,
                TakeProfit = (long)symbol.Data.GetPipsFromPrice(Math.Abs(task.TakeProfit - task.Price)),
                Price = task.Price,
                HasExpiry = task.ExpirationTime != 0,
                Expiry = DateTimeOffset.FromUnixTimeSeconds(task.ExpirationTime)
            };

            Service.CreateNewPendingOrder(request);
        }
        #endregion
        #endregion

        #region Callback

        protected override Task OnPositionUpdates(UpdatePositionModel model)
        {
            return Task.CompletedTask;
        }

        protected override Task OnOrderUpdates(UpdatePendingOrderModel model)
        {
            return Task.CompletedTask;
        }

        public long GetLeverage()
        {
            // Leverage is stored in hundredths, so 50000 gives 500.
            return Convert.ToInt64(Session.Account.Trader.LeverageInCents / 100);
        }
        #endregion
    }
}
