/*
 * When reverse mode is on, flips a task's operation between buy and sell, including the limit,
 * stop and executed forms. It can also swap stop loss and take profit. It always returns true, and
 * it logs the change even when the operation was not recognised.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;


namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class ReverseMode_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public ReverseMode_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            if (!_Data.ReverseMode)
            {
                return true;
            }

            var old = _Order.Operation;

            // Matches exact, case-sensitive strings. Any other operation passes through unchanged.
            _Order.Operation = _Order.Operation switch
            {
                "BUY" => "SELL",
                "SELL" => "BUY",
                "BUY_LIMIT" => "SELL_LIMIT",
                "SELL_LIMIT" => "BUY_LIMIT",
                "BUY_STOP" => "SELL_STOP",
                "SELL_STOP" => "BUY_STOP",
                "EXECUTED BUY" => "EXECUTED SELL",
                "EXECUTED SELL" => "EXECUTED BUY",
                _ => _Order.Operation,
            };

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Reverse mode applied, Operation: {old} to {_Order.Operation}");

            // Swapping without recalculating works because a buy's SL below the price lands on the
            // right side to be a sell's TP. Example: BUY with SL 1.0950 and TP 1.1100 becomes SELL
            // with SL 1.1100 and TP 1.0950.
            if (_Data.Reverse_SL_TP_InReverseMode)
            {
                // The old values are kept only for the log line.
                var (SL, TP) = (_Order.StopLoss, _Order.TakeProfit);

                (_Order.StopLoss, _Order.TakeProfit) = (_Order.TakeProfit, _Order.StopLoss);

                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Reverse mode applied, SL/TP: {SL}/{TP} to {_Order.StopLoss}/{_Order.TakeProfit}");
            }

            return true;
        }
    }
}
