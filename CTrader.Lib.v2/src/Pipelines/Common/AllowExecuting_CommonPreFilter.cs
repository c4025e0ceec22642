/*
 * Decides whether an order that came from a pending order may execute. Orders not flagged as
 * coming from a pending order always pass; BUY or SELL ones pass only when the matching
 * expert-data switch is on.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Dependency.Data;
using Common.Logger;

namespace CTrader.Lib.v2.Pipelines.Common
{
    public class AllowExecuting_CommonPreFilter : PipelineHandler<TaskFileModel, IExpertData, IOrderInformer>
    {
        public AllowExecuting_CommonPreFilter(TaskFileModel order, IExpertData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (!_Order.IsPositionFromPending) return true;

            // Any operation other than exactly "BUY" or "SELL" is refused.
            var allowed = _Order.Operation switch
            {
                "BUY" => _Data.ProcessPendingBuyExecution,
                "SELL" => _Data.ProcessPendingSellExecution,
                _ => false
            };

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"{_Order.Operation} is not allowed to execute");

            return allowed;
        }
    }
}
