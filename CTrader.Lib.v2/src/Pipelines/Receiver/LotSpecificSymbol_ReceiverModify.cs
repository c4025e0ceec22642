/*
 * Multiplies a task's volume by a per-symbol factor taken from a semicolon-separated setting such
 * as "EURUSD:1.5;GBPUSD:2". A missing setting, no matching entry or a malformed entry leaves the
 * volume as it was. The result is not rounded here. It always returns true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;

using System;
using System.Globalization;
using System.Linq;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class LotSpecificSymbol_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public LotSpecificSymbol_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            if (string.IsNullOrEmpty(_Data.LotMultiplierSize))
            {
                return true;
            }

            // Entries are split as written, so spaces around ';' become part of an entry and keep
            // it from matching.
            var sizes = _Data.LotMultiplierSize.Split(';');
            if (!sizes.Any())
            {
                return true;
            }

            // The entry's symbol must equal the order symbol exactly, so "EUR" does not match an entry for "EURUSD:2". The
            // first match in the list wins.
            var size = sizes.FirstOrDefault(x => x.StartsWith(_Order.SymbolName + ":", StringComparison.Ordinal));
            if (size == null)
            {
                return true;
            }

            // Example: "EURUSD:1.5" gives the symbol "EURUSD" and the factor 1.5, so 0.4 lots
            // becomes 0.6.
            var pars = size.Split(':');
            // An entry with an extra ':' fails the length check. The factor is parsed with the
            // invariant culture, so '.' is the decimal separator.
            if (pars.Length != 2 || !double.TryParse(pars[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var multiplier))
            {
                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Lot multiplier for symbol {_Order.SymbolName} is not valid");
                return true;
            }

            var original = _Order.Volume;
            _Order.Volume *= multiplier;

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Symbol {pars[0]} lot multiplier applied: {original} * {multiplier} = {_Order.Volume}");

            return true;
        }
    }
}
