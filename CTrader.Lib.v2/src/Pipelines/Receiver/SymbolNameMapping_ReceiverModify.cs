/*
 * Replaces the order's symbol with an alias from the first mapping group that contains it. This
 * happens only when the symbol itself is missing from the informer's symbol collection and some
 * alias is present there. Groups are searched in order and aliases in group order, all by exact
 * string equality. The order is never refused, and an unresolved name is only logged.
 */
using System.Collections.Generic;
using System.Linq;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Trading;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    /// <summary>
    /// Before adjusting this symbol by enhanced algorithm, there is a way to get the best available match
    /// with symbol name mappings.
    /// </summary>
    public class SymbolNameMapping_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public SymbolNameMapping_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (_Data.SymbolsMapping == null || !_Data.SymbolsMapping.Any())
                return true;

            var symbol = _Order.SymbolName;
            var aliases =
            (
                _Data.SymbolsMapping?
                     .FirstOrDefault(m => m.Any(s => s.Equals(symbol)))?
                     .ToList()
                 ?? new List<string>()
            );

            if (!aliases.Any())
                return true;

            var symbols = _Informer.GetSymbolCollection();

            if (symbols.Any(sb => sb.Name.Equals(symbol)))
                return true;

            aliases.Remove(symbol); //We remove the original value so that only the other aliases are tried
            var originalSymbol = symbol;
            // Example: with group [EURUSD, EURUSD.m, EURUSDx] and a collection holding only
            // EURUSDx, EURUSD becomes EURUSDx; the ?? keeps the original when no alias is found.
            symbol = aliases.FirstOrDefault(@alias => symbols.Any(s => s.Name.Equals(@alias))) ?? symbol;

            if (symbol.Equals(originalSymbol))
            {
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Modifying, $"Symbol {_Order.SymbolName} not found");
                return true;
            }

            _Order.SymbolName = symbol;
            Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Modifying, $"Symbol name mapping applied, Symbol: {originalSymbol} to {symbol}");

            return true;
        }
    }
}
