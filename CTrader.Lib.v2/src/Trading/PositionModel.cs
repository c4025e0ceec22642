using CTrader.Api.v2.Helpers;

namespace CTrader.Lib.v2.Trading
{
    /// <summary>
    /// An open position; money in units of the deposit asset, NetProfit kept up to date by
    /// OnSymbolTick.
    /// </summary>
    public class PositionModel : OrderModel
    {
        public PositionModel()
        {
        }

        public PositionModel(ProtoOAPosition position, SymbolModel symbol)
        {
            Update(position, symbol);
        }

        public long OrderId { get; set; }

        public bool IsMarketRange { get; set; }

        public double MarketRangeInPips { get; set; }

        public double BaseSlippagePrice { get; set; }

        public double Price { get; set; }

        public double Commission { get; set; }

        public double Swap { get; set; }

        public double NetProfit { get; set; }

        public void Update(ProtoOAPosition position, SymbolModel symbol)
        {
            Id = position.PositionId;
            UpdateTradeData(position.TradeData, symbol);
            Price = position.Price;
            StopLossInPrice = position.HasStopLoss ? position.StopLoss : 0;
            TakeProfitInPrice = position.HasTakeProfit ? position.TakeProfit : 0;
            Swap = MonetaryConverter.FromMonetary(position.Swap);
            Commission = MonetaryConverter.FromMonetary(position.Commission);
            OnSymbolTick();
        }

        /// <summary>
        /// The profit if closed at the current quote (a buy closes at the bid), converted through
        /// the symbol's tick value; 0 while the quote or tick value is unknown.
        /// </summary>
        public void OnSymbolTick()
        {
            var closePrice = TradeSide == ProtoOATradeSide.Buy ? Symbol.Bid : Symbol.Ask;
            var grossProfit = 0d;
            if (closePrice != 0 && Symbol.TickValue != 0)
            {
                var sign = TradeSide == ProtoOATradeSide.Buy ? 1 : -1;
                var ticks = (closePrice - Price) * sign / System.Math.Pow(10, -Symbol.Data.Digits);
                grossProfit = ticks * Symbol.TickValue * MonetaryConverter.FromMonetary(Volume);
            }

            NetProfit = System.Math.Round(grossProfit + Swap + Commission, 2);
        }
    }
}
