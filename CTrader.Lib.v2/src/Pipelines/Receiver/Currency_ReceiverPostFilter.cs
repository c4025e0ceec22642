/*
 * Filters orders by symbol name using the expert's allowed and disallowed symbol collections. When
 * neither collection has entries, the order passes.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class Currency_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public Currency_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            // Starts as allowed, so empty lists let the order through.
            bool flag = true;

            // An allow list takes priority. When it has entries, the disallow list is never
            // consulted.
            if (_Data.AllowedSymbols.Count > 0)
            {
                // For example, with AllowedSymbols holding only EURUSD, an order on GBPUSD gets
                // false.
                flag = _Data.AllowedSymbols.Contains(_Order.SymbolName);
            }
            else if (_Data.DisallowedSymbols.Count > 0)
            {
                // The order is rejected only when its symbol is listed here.
                flag = !_Data.DisallowedSymbols.Contains(_Order.SymbolName);
            }

            if (!flag)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"{_Order.SymbolName} is not allowed to copy");

            return flag;
        }
    }
}
