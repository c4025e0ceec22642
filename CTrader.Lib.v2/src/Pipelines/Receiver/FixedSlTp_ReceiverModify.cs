/*
 * Puts stop loss and take profit at fixed pip distances from the task's price, with pips converted
 * to price by the informer. This applies to open tasks only. Modify tasks get no new levels;
 * instead they are marked with IsFixedSlBeforeModify or IsFixedTpBeforeModify on the task. Other
 * task kinds, and pip settings of zero or less, leave the levels untouched. It always returns
 * true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;

using System;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class FixedSlTp_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public FixedSlTp_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            var isOpen = _Order.IsOpenTask();
            // Only open and modify tasks go further.
            if (!isOpen && !_Order.IsModify())
            {
                return true;
            }

            if (_Data.StopLossPips > 0)
            {
                var original = _Order.StopLoss;
                if (isOpen)
                {
                    var priceOffset = _Informer.GetPipsInPrice(_Order.SymbolName, _Data.StopLossPips);

                    // Example: for a BUY at 1.2000 with 20 pips that the informer converts to
                    // 0.0020, SL becomes 1.1980. For a sell it becomes 1.2020.
                    _Order.StopLoss = _Order.Operation.Contains("BUY") ? _Order.Price - priceOffset : _Order.Price + priceOffset;

                    if (original != _Order.StopLoss)
                    {
                        Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Fixed SL applied, SL: {original} to {_Order.StopLoss}");
                    }
                }
                else
                {
                    // For a modify task the received SL is kept and only this flag records that a
                    // fixed SL is configured.
                    _Order.IsFixedSlBeforeModify = true;
                }
            }

            if (_Data.TakeProfitPips > 0)
            {
                var original = _Order.TakeProfit;
                if (isOpen)
                {
                    var priceOffset = _Informer.GetPipsInPrice(_Order.SymbolName, _Data.TakeProfitPips);

                    // TP goes above the price for buys and below it for sells, the opposite side
                    // from SL.
                    _Order.TakeProfit = _Order.Operation.Contains("BUY") ? _Order.Price + priceOffset : _Order.Price - priceOffset;

                    if (original != _Order.TakeProfit)
                    {
                        Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Fixed TP applied, TP: {original} to {_Order.TakeProfit}");
                    }
                }
                else
                {
                    // As with SL, modify tasks are only flagged here.
                    _Order.IsFixedTpBeforeModify = true;
                }
            }

            return true;
        }
    }
}
