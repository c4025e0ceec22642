/*
 * Refuses modify tasks aimed at market or pending orders when the matching ignore setting is on,
 * and lets all other tasks pass. A target is a market order if the informer has a position with
 * its ticket or the task has the market-base flag. It is a pending order if the informer has a
 * pending order with that ticket or the task has the pending-base flag.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class SlTp_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public SlTp_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            if (!_Order.IsModify())
                return true;

            // The market case is checked first, so a task matching both kinds is logged as a
            // market order.
            if (_Data.Ignore_SL_TP_ForMarketOrders)
            {
                if (_Informer.HasPosition(_Order.Ticket) || _Order.CtFlags.HasFlag(CtFlags.IS_MARKET_BASE))
                {
                    Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, "SL/TP ignored for market order");
                    return false;
                }
            }

            if (_Data.IgnoreSlTpForPendingOrders)
            {
                if (_Informer.HasPendingOrder(_Order.Ticket) || _Order.CtFlags.HasFlag(CtFlags.IS_PENDING_BASE))
                {
                    Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, "SL/TP ignored for pending order");
                    return false;
                }
            }

            return true;
        }
    }
}
