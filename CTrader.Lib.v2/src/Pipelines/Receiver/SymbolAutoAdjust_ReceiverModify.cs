/*
 * Rewrites the order's symbol name to fit either a symbol in the informer's collection or the
 * configured prefix and suffix. With auto adjusting on, it looks the name up in the collection,
 * first exactly and then by substring in either direction. Otherwise it wraps the name in the
 * prefix and suffix. The order is changed and a warning logged only when one of these steps sets a
 * tag, and the handler never refuses an order.
 */
using System.Linq;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Trading;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class SymbolAutoAdjust_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public SymbolAutoAdjust_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            var symbol = _Order.SymbolName;
            var symbolAdjustedTag = string.Empty;

            if (_Data.AllowAutoAdjustingSymbolName)
            {
                //Look for an existing symbol with the same name, otherwise for one whose name contains or is contained in the original symbol
                var symbols = _Informer.GetSymbolCollection();
                // An exact match keeps the same name but still sets a tag, so the order is
                // reassigned and logged.
                SymbolModel exactAdjustedSymbol = symbols.FirstOrDefault(x => x.Name.Equals(symbol));
                if (exactAdjustedSymbol != null)
                {
                    symbol = exactAdjustedSymbol.Name;
                    symbolAdjustedTag = "Original symbol found";
                }
                else
                {
                    // For example, order "EURUSD" can match "EURUSD.m", and order "EURUSD.m" can
                    // match "EURUSD"; the first symbol in collection order wins.
                    SymbolModel potentialAdjustedSymbol = symbols.FirstOrDefault(sb => sb != null && symbol != null && (sb.Name.Contains(symbol) || symbol.Contains(sb.Name)));
                    if (potentialAdjustedSymbol != null && potentialAdjustedSymbol.Name != symbol)
                    {
                        symbol = potentialAdjustedSymbol.Name;
                        symbolAdjustedTag = "Symbol auto adjusted";
                    }
                    else if (potentialAdjustedSymbol == null)
                    {
                        Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Modifying, $"Symbol {_Order.SymbolName} not found");
                        return true;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(_Data.AddSymbolPrefix))
                {
                    symbol = _Data.AddSymbolPrefix + symbol;
                    symbolAdjustedTag = "Prefix added";
                }
                if (!string.IsNullOrWhiteSpace(_Data.AddSymbolSuffix))
                {
                    symbol += _Data.AddSymbolSuffix;
                    // When both are set, the suffix tag replaces the prefix tag, but the name gets
                    // both: "EURUSD" with "x" and ".m" becomes "xEURUSD.m".
                    symbolAdjustedTag = "Suffix added";
                }
            }

            if (string.IsNullOrEmpty(symbolAdjustedTag))
                return true;

            var originalSymbol = _Order.SymbolName;
            _Order.SymbolName = symbol;
            Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Modifying, $"{symbolAdjustedTag}, Symbol: {originalSymbol} to {symbol}");

            return true;
        }
    }
}
