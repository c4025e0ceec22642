/*
 * Blocks open or partial-open orders whose estimated margin would not fit into the account's free
 * margin. It asks the informer for free-margin data for the order's volume, symbol and side. The
 * order passes when that lookup fails or reports no positive free margin; otherwise the free
 * margin is compared with a margin estimate.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class FreeMargin_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public FreeMargin_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (!_Order.IsOpenTask() && !_Order.IsPartialOpenTask())
                return true;

            // Any operation containing "BUY" counts as a buy, and every other operation is treated
            // as a sell.
            var direction = _Order.Operation.Contains("BUY") ? ProtoOATradeSide.Buy : ProtoOATradeSide.Sell;
            var freeMarginInfo = _Informer.GetFreeMarginInfo(_Order.Volume, _Order.SymbolName, direction);

            if (!freeMarginInfo.IsSuccess)
            {
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Free margin calculation is not supported for this symbol: {_Order.SymbolName}");

                if (freeMarginInfo.FreeMargin != 0d)
                {
                    Logger.Info(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Free margin on account: {freeMarginInfo.FreeMargin}");
                }

                // A failed lookup never blocks the order; it is only logged.
                return true;
            }

            if (freeMarginInfo.FreeMargin <= 0d)
            {
                Logger.Info(_Data.NameInScheme, LoggerTag.CT_Filtering, "Error get free margin or free margin is less than 0");
                return true;
            }

            // Example: lot size 100000, volume 0.5 and leverage 100 give 500, and the free margin
            // must be strictly greater than that to pass.
            var predictedUsedMargin = freeMarginInfo.LotSize * _Order.Volume / freeMarginInfo.Leverage;
            var freeMarginAfterSubtraction = freeMarginInfo.FreeMargin > predictedUsedMargin;

            if (!freeMarginAfterSubtraction)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Insufficient free margin, current: {freeMarginInfo.FreeMargin} < predicted: {predictedUsedMargin}");

            return freeMarginAfterSubtraction;
        }
    }
}
