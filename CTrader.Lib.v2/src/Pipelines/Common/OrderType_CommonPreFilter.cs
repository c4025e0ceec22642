/*
 * Decides whether an order's operation type may be copied by looking up a flag for that operation
 * in the expert data. A false flag, or an operation outside the ten names listed, rejects the
 * order with a warning.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Dependency.Data;
using Common.Logger;

namespace CTrader.Lib.v2.Pipelines.Common
{
    public class OrderType_CommonPreFilter : PipelineHandler<TaskFileModel, IExpertData, IOrderInformer>
    {
        public OrderType_CommonPreFilter(TaskFileModel order, IExpertData data, IOrderInformer informer) : base(order, data, informer) { }

        /// <summary>
        /// For example, an operation of "BUY_LIMIT" with CopyBuyLimit false returns false, while
        /// "BUY" with CopyBuy true returns true.
        /// </summary>
        public override bool Handle()
        {
            // Operation names must match exactly, including the spaces in the EXECUTED variants.
            // Any unknown operation is rejected.
            var allowed = _Order.Operation switch
            {
                "MODIFY" => _Data.CopyModifyOrders,
                "BUY" => _Data.CopyBuy,
                "SELL" => _Data.CopySell,
                "BUY_LIMIT" => _Data.CopyBuyLimit,
                "SELL_LIMIT" => _Data.CopySellLimit,
                "BUY_STOP" => _Data.CopyBuyStop,
                "SELL_STOP" => _Data.CopySellStop,
                "EXECUTED BUY" => _Data.ProcessPendingBuyExecution,
                "EXECUTED SELL" => _Data.ProcessPendingSellExecution,
                "DELETE" => _Data.CopyDeleteOrders,
                _ => false
            };

            // The log shows the raw operation string, because a lowercase "buy" fails the exact
            // match and is rejected.
            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"{_Order.Operation} is not allowed to copy");

            return allowed;
        }
    }
}
