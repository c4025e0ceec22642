/*
 * Holds one bid and ask quote for the symbol with the given Id, fixed at construction.
 */
namespace CTrader.Lib.v2.Trading.Info
{
    public class SymbolQuoteInfo
    {
        public long Id { get; }

        public double Bid { get; }

        public double Ask { get; }

        public SymbolQuoteInfo(long id, double bid, double ask)
        {
            Id = id;
            Bid = bid;
            Ask = ask;
        }
    }
}
