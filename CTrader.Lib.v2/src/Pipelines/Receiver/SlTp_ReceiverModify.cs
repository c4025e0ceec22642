/*
 * Sets stop loss and take profit to zero under two settings, one for market orders and one for
 * pending orders. A task counts as market if it is a market task, if the informer holds a position
 * for its ticket, or if it is a modify task flagged IS_MARKET_BASE. Pending is decided the same
 * way. The two checks run independently, and it always returns true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;


namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class SlTp_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public SlTp_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            // Does nothing when both settings are off or when both levels are already zero.
            if (
                (!_Data.Ignore_SL_TP_ForMarketOrders && !_Data.IgnoreSlTpForPendingOrders)
                || (_Order.StopLoss == 0 && _Order.TakeProfit == 0)
                )
            {
                return true;
            }

            if (_Data.Ignore_SL_TP_ForMarketOrders)
            {
                // The informer check on the ticket also catches tasks that refer to an existing
                // position.
                if (_Order.IsMarket() || _Informer.HasPosition(_Order.Ticket)
                    || (_Order.IsModify() && _Order.CtFlags.HasFlag(CtFlags.IS_MARKET_BASE)))
                {
                    _Order.StopLoss = _Order.TakeProfit = 0d;

                    Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"SL/TP reset to 0 for market order");
                }
            }

            if (_Data.IgnoreSlTpForPendingOrders)
            {
                // Same test as for market orders, but using pending orders and IS_PENDING_BASE.
                if (_Order.IsPending() || _Informer.HasPendingOrder(_Order.Ticket)
                    || (_Order.IsModify() && _Order.CtFlags.HasFlag(CtFlags.IS_PENDING_BASE)))
                {
                    _Order.StopLoss = _Order.TakeProfit = 0d;

                    Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"SL/TP reset to 0 for pending order");
                }
            }

            return true;
        }
    }
}
