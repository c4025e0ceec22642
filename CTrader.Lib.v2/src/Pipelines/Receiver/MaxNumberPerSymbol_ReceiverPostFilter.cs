/*
 * Refuses market orders once the informer's count of orders on the order's symbol reaches the
 * configured per-symbol maximum. A maximum of zero or less disables the check, and non-market
 * orders always pass.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class MaxNumberPerSymbol_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public MaxNumberPerSymbol_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (_Data.MaxNumberOfOrdersPerSymbol <= 0 || !_Order.IsMarket())
                return true;

            // With a maximum of 2, a new order on a symbol already counting 2 is refused.
            var allowed = _Informer.GetOrderCountBySymbol(_Order.SymbolName) < _Data.MaxNumberOfOrdersPerSymbol;

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Max number of orders per symbol: {_Data.MaxNumberOfOrdersPerSymbol} reached");

            return allowed;
        }
    }
}
