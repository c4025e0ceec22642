// Stand-in for the cTrader Open API helpers: prices, pips and tick values of a symbol.
using System;
using System.Collections.Generic;

namespace CTrader.Api.v2.Helpers
{
    public static class SymbolExtensions
    {
        /// <summary>
        /// A price distance in pips (1 pip = 10^-PipPosition): 0.0015 on a 5-digit, pip-position-4 symbol gives 15.
        /// </summary>
        public static double GetPipsFromPrice(this ProtoOASymbol symbol, double price)
        {
            return Math.Round(price * Math.Pow(10, symbol.PipPosition), Math.Max(0, symbol.Digits - symbol.PipPosition));
        }

        /// <summary>
        /// A relative (protocol) price in units: 108500 gives 1.085.
        /// </summary>
        public static double GetPriceFromRelative(this ProtoOASymbol symbol, long relative)
        {
            return Math.Round(relative / 100000.0, symbol.Digits);
        }

        /// <summary>
        /// The value of one tick (10^-Digits) per unit of volume, for a symbol quoted in the deposit asset.
        /// </summary>
        public static double GetTickValue(this ProtoOASymbol symbol, ProtoOAAsset quoteAsset, ProtoOAAsset depositAsset)
        {
            return Math.Pow(10, -symbol.Digits);
        }

        /// <summary>
        /// The value of one tick per unit of volume in the deposit asset, converted along the chain of
        /// (base asset, quote asset, bid) from the quote asset to the deposit asset; 0 if the chain does not get there.
        /// </summary>
        public static double GetTickValue(this ProtoOASymbol symbol, ProtoOAAsset quoteAsset, ProtoOAAsset depositAsset, IEnumerable<Tuple<ProtoOAAsset, ProtoOAAsset, double>> chain)
        {
            double value = Math.Pow(10, -symbol.Digits);
            long asset = quoteAsset.AssetId;

            foreach (Tuple<ProtoOAAsset, ProtoOAAsset, double> step in chain)
            {
                // Converted once the deposit asset is reached (a symbol quoted in it is its own chain).
                if (asset == depositAsset.AssetId)
                {
                    break;
                }

                if (step.Item1.AssetId == asset)
                {
                    value *= step.Item3;
                    asset = step.Item2.AssetId;
                }
                else if (step.Item2.AssetId == asset)
                {
                    value /= step.Item3;
                    asset = step.Item1.AssetId;
                }
            }

            return asset == depositAsset.AssetId ? value : 0;
        }
    }
}
