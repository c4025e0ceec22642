/*
 * Flattens a PositionModel into a snapshot with a string direction and symbol name; commission,
 * swap and net profit are copied as the model holds them, so NetProfit is whatever the model's
 * last OnSymbolTick computed.
 */
using CTrader.Api.v2.Helpers;

namespace CTrader.Lib.v2.Trading.Info
{
    /// <summary>
    /// A snapshot of a position; Volume is the model's cents through MonetaryConverter.FromMonetary,
    /// as for pending orders.
    /// </summary>
    public class PositionInfo : BaseOrderInfo
    {
        public double Commission { get; set; }

        public double NetProfit { get; set; }

        public double Swap { get; set; }

        public long OrderId { get; set; }

        /// <summary>
        /// Direction is the trade side's enum name, such as "Buy", which is what
        /// SourceInteractor.IsPipsLevelReached compares against nameof(ProtoOATradeSide.Buy).
        /// </summary>
        public static PositionInfo FromModel(PositionModel position)
        {
            return new PositionInfo
            {
                Id = position.Id,
                Direction = position.TradeSide.ToString(),
                Volume = MonetaryConverter.FromMonetary(position.Volume),
                Price = position.Price,
                StopLoss = position.StopLossInPrice,
                TakeProfit = position.TakeProfitInPrice,
                Symbol = position.Symbol.Name,
                Comment = position.Comment,
                Label = position.Label,
                OpenTime = position.OpenTime,
                Commission = position.Commission,
                NetProfit = position.NetProfit,
                Swap = position.Swap,
                OrderId = position.OrderId
            };
        }
    }
}
