/*
 * Caps the number of SELL orders. When the sell limit is enabled, a new SELL is refused once the
 * informer's SELL count reaches the configured count, and other operations pass.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class Sell_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public Sell_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (!_Data.IgnoreNewOrderSell || _Order.Operation != "SELL") return true;

            // With a count of 2, a SELL arriving while 2 SELL orders are counted is refused, and
            // one arriving at 1 passes.
            var allowed = _Informer.GetOrderCountByDirection("SELL") < _Data.IgnoreNewOrderSellCount;

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"The number of sell orders is limited to {_Data.IgnoreNewOrderSellCount}");

            return allowed;
        }
    }
}
