using System;

namespace CTrader.Lib.v2.Trading
{
    /// <summary>
    /// The kinds of pending order; the name is the operation suffix (BUY_LIMIT).
    /// </summary>
    public enum PendingOrderType
    {
        Limit,
        Stop,
        StopLimit
    }

    /// <summary>
    /// A pending order; Price is its limit price, or its stop price for stop kinds.
    /// </summary>
    public class PendingOrderModel : OrderModel
    {
        public PendingOrderModel()
        {
        }

        public PendingOrderModel(ProtoOAOrder order, SymbolModel symbol)
        {
            Update(order, symbol);
        }

        public PendingOrderType Type { get; set; }

        public double Price { get; set; }

        public double LimitRangeInPips { get; set; }

        public bool IsExpiryEnabled { get; set; }

        public DateTimeOffset ExpiryTime { get; set; }

        public bool IsFilledOrCanceled { get; set; }

        public ProtoOATradeData TradeData { get; private set; }

        public void Update(ProtoOAOrder order, SymbolModel symbol)
        {
            Id = order.OrderId;
            TradeData = order.TradeData;
            UpdateTradeData(order.TradeData, symbol);
            Type = order.OrderType switch
            {
                ProtoOAOrderType.Stop => PendingOrderType.Stop,
                ProtoOAOrderType.StopLimit => PendingOrderType.StopLimit,
                _ => PendingOrderType.Limit
            };
            Price = Type == PendingOrderType.Limit ? order.LimitPrice : order.StopPrice;
            IsExpiryEnabled = order.HasExpirationTimestamp;
            ExpiryTime = IsExpiryEnabled ? DateTimeOffset.FromUnixTimeMilliseconds(order.ExpirationTimestamp) : default;

            // Relative levels count from the order price: a buy's stop loss lies below it.
            var sign = TradeSide == ProtoOATradeSide.Buy ? 1 : -1;
            StopLossInPrice = order.HasStopLoss ? order.StopLoss
                : order.HasRelativeStopLoss ? Math.Round(Price - sign * order.RelativeStopLoss / 100000d, symbol.Data.Digits) : 0;
            TakeProfitInPrice = order.HasTakeProfit ? order.TakeProfit
                : order.HasRelativeTakeProfit ? Math.Round(Price + sign * order.RelativeTakeProfit / 100000d, symbol.Data.Digits) : 0;
        }
    }
}
