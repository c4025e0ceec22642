/*
 * Refuses market orders once the informer's total order count reaches the configured maximum. A
 * maximum of zero or less turns the check off, and non-market orders pass.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class MaxNumber_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public MaxNumber_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (_Data.MaxNumberOfOrders <= 0 || !_Order.IsMarket())
                return true;

            // With a maximum of 5 and 5 orders counted, the new order is refused.
            var allowed = _Informer.GetOrderCount() < _Data.MaxNumberOfOrders;

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"The number of orders is limited to {_Data.MaxNumberOfOrders}");

            return allowed;
        }
    }
}
