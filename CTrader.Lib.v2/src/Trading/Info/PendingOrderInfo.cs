/*
 * Snapshot of a pending order that adds expiry, order type and fill-or-cancel state to the shared
 * order fields, for TaskPendingOrderModel to turn into tasks.
 */
using System;
using CTrader.Api.v2.Helpers;

namespace CTrader.Lib.v2.Trading.Info
{
    public class PendingOrderInfo : BaseOrderInfo
    {
        public DateTimeOffset Expiry { get; set; }

        public string Type { get; set; }

        public bool IsFilledOrCanceled { get; set; }

        public bool IsExpiryEnabled { get; set; }

        /// <summary>
        /// Copies an API pending order. Trade side and type become enum name strings, volume goes
        /// through MonetaryConverter.FromMonetary, and stop-loss and take-profit come from their
        /// price-valued properties.
        /// </summary>
        public static PendingOrderInfo FromModel(PendingOrderModel pendingOrder)
        {
            return new PendingOrderInfo
            {
                Id = pendingOrder.Id,
                Direction = pendingOrder.TradeSide.ToString(),
                Volume = MonetaryConverter.FromMonetary(pendingOrder.Volume),
                Price = pendingOrder.Price,
                StopLoss = pendingOrder.StopLossInPrice,
                TakeProfit = pendingOrder.TakeProfitInPrice,
                Symbol = pendingOrder.Symbol.Name,
                Comment = pendingOrder.Comment,
                Label = pendingOrder.Label,
                OpenTime = pendingOrder.OpenTime,
                Expiry = pendingOrder.ExpiryTime,
                IsExpiryEnabled = pendingOrder.IsExpiryEnabled,
                Type = pendingOrder.Type.ToString(),
                IsFilledOrCanceled = pendingOrder.IsFilledOrCanceled
            };
        }
    }
}
