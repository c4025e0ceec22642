/*
 * Removes a configured prefix and then a configured suffix from a source task's symbol and writes
 * the result back. Blank settings are skipped. Example: prefix "m" and suffix ".pro" turn
 * "mEURUSD.pro" into "EURUSD". The suffix check sees the name after the prefix is removed. It
 * always returns true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Source;

namespace CTrader.Lib.v2.Pipelines.Source
{
    public class SymbolAutoAdjust_SourceModify : PipelineHandler<TaskFileModel, BaseSourceData, ISourceOrderInformer>
    {
        public SymbolAutoAdjust_SourceModify(TaskFileModel order, BaseSourceData data, ISourceOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            var symbol = _Order.SymbolName;

            // remove prefix
            var prefix = _Data.RemoveSymbolPrefix;
            if (!string.IsNullOrWhiteSpace(prefix) && symbol.StartsWith(prefix))
            {
                var old = symbol;

                // Only one copy of the prefix is removed, so "mmEURUSD" becomes "mEURUSD".
                symbol = symbol.Substring(prefix.Length, symbol.Length - prefix.Length);

                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Prefix removed, Symbol: {old} to {symbol}");
            }

            // remove suffix
            var suffix = _Data.RemoveSymbolSuffix;
            if (!string.IsNullOrWhiteSpace(suffix) && symbol.EndsWith(suffix))
            {
                var old = symbol;

                // Likewise only one copy of the suffix is removed from the end.
                symbol = symbol.Substring(0, symbol.Length - suffix.Length);

                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Suffix removed, Symbol: {old} to {symbol}");
            }

            // Written back even when nothing was removed.
            _Order.SymbolName = symbol;

            return true;
        }
    }
}
