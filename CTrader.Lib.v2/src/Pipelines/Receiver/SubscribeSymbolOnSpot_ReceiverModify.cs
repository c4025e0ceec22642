/*
 * Asks the informer to subscribe to spot prices for each task's symbol and looks at nothing else.
 * It always returns true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using WelroTor.Lib.Data.Expert.Receiver;


namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class SubscribeSymbolOnSpot_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public SubscribeSymbolOnSpot_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            _Informer.SubscribeSymbolOnSpot(_Order.SymbolName);

            return true;
        }
    }
}
