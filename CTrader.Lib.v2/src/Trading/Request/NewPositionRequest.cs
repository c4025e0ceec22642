using System;

namespace CTrader.Lib.v2.Trading.Request
{
    /// <summary>
    /// A market order to open: volume in lots, stop loss and take profit in pips.
    /// </summary>
    public class NewPositionRequest
    {
        public long SymbolId { get; set; }

        /// <summary>
        /// "Buy" or "Sell".
        /// </summary>
        public string Direction { get; set; }

        public double Volume { get; set; }

        public string Comment { get; set; }

        public string Label { get; set; }

        public bool IsMarketRange { get; set; }

        public double MarketRange { get; set; }

        public bool HasStopLoss { get; set; }

        public long StopLoss { get; set; }

        public bool HasTrailingStop { get; set; }

        public bool HasTakeProfit { get; set; }

        public long TakeProfit { get; set; }
    }

    /// <summary>
    /// A pending order to place at Price.
    /// </summary>
    public class NewPendingOrderRequest : NewPositionRequest
    {
        /// <summary>
        /// "Limit" or "Stop".
        /// </summary>
        public string Type { get; set; }

        public double Price { get; set; }

        public double LimitRange { get; set; }

        public bool HasExpiry { get; set; }

        public DateTimeOffset Expiry { get; set; }
    }
}
