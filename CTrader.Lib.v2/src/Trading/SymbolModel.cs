using System;
using System.Collections.Generic;
using CTrader.Lib.v2.Trading.Info;

namespace CTrader.Lib.v2.Trading
{
    /// <summary>
    /// A symbol of the account with its latest quote; ConversionSymbols lead from its quote asset
    /// to the deposit asset.
    /// </summary>
    public class SymbolModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public ProtoOASymbol Data { get; set; }

        public ProtoOAAsset BaseAsset { get; set; }

        public ProtoOAAsset QuoteAsset { get; set; }

        public double Bid { get; private set; }

        public double Ask { get; private set; }

        public List<SymbolModel> ConversionSymbols { get; } = new List<SymbolModel>();

        /// <summary>
        /// Value of one tick per unit of volume in the deposit asset; 0 until known.
        /// </summary>
        public double TickValue { get; set; }

        public double PipSize => Math.Pow(10, -Data.PipPosition);

        public void OnTick(SymbolQuoteInfo quote)
        {
            Bid = quote.Bid;
            Ask = quote.Ask;
        }
    }
}
