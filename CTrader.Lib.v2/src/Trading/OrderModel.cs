/*
 * Holds the fields positions and pending orders share; each subclass's Update sets Id and its own
 * prices, and calls UpdateTradeData to copy symbol, volume, side, open time, label and comment
 * from the server's trade data.
 */
using System;

namespace CTrader.Lib.v2.Trading
{
    /// <summary>
    /// What positions and pending orders share: volume in cents, protection in pips to send and in
    /// price as the server holds it.
    /// </summary>
    public abstract class OrderModel
    {
        public long Id { get; set; }

        public SymbolModel Symbol { get; set; }

        public long Volume { get; set; }

        public ProtoOATradeSide TradeSide { get; set; }

        public string Comment { get; set; }

        public string Label { get; set; }

        public DateTimeOffset OpenTime { get; set; }

        public bool IsStopLossEnabled { get; set; }

        public double StopLossInPips { get; set; }

        public bool IsTrailingStopLossEnabled { get; set; }

        public bool IsTakeProfitEnabled { get; set; }

        public double TakeProfitInPips { get; set; }

        /// <summary>
        /// Both subclasses leave these at 0 when the server gives no stop loss or take profit.
        /// </summary>
        public double StopLossInPrice { get; set; }

        public double TakeProfitInPrice { get; set; }

        protected void UpdateTradeData(ProtoOATradeData data, SymbolModel symbol)
        {
            Symbol = symbol;
            Volume = data.Volume;
            TradeSide = data.TradeSide;
            // The server sends the open time as Unix milliseconds.
            OpenTime = DateTimeOffset.FromUnixTimeMilliseconds(data.OpenTimestamp);
            Label = data.Label;
            Comment = data.Comment;
        }
    }
}
