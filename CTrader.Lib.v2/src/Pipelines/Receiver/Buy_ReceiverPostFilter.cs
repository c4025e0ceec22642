/*
 * Caps the number of BUY orders. When the buy limit is enabled, a new BUY is refused once the
 * informer's BUY count reaches the configured count, and other operations pass untouched.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class Buy_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public Buy_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (!_Data.IgnoreNewOrderBuy || _Order.Operation != "BUY") return true;

            // Strict less-than: with a count of 3, a BUY arriving while 3 BUY orders are counted
            // is refused, and one arriving at 2 passes.
            var allowed = _Informer.GetOrderCountByDirection("BUY") < _Data.IgnoreNewOrderBuyCount;

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"The number of buy orders is limited to {_Data.IgnoreNewOrderBuyCount}");

            return allowed;
        }
    }
}
