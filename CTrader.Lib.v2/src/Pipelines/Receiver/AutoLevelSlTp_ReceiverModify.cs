/*
 * Keeps stop loss and take profit at the same distance from the entry when the live market price
 * has moved away from the task's price. Handle reads the live price for the symbol and side from
 * the informer and puts it into the task's Price. It then shifts each nonzero level by the same
 * amount. Every path returns true. When the live price is zero or differs by less than one pip,
 * the original Price is put back and both levels stay as received.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;

using System;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class AutoLevelSlTp_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public AutoLevelSlTp_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            // Only open tasks with the setting on and at least one nonzero level are adjusted.
            if (
                !_Order.IsOpenTask()
                || !_Data.AddPipsToSLTP
                || (_Order.StopLoss == 0 && _Order.TakeProfit == 0)
                )
            {
                return true;
            }

            // Any operation containing "BUY", such as BUY_LIMIT, counts as a buy side; everything
            // else is treated as sell.
            var side = _Order.Operation.Contains("BUY") ? ProtoOATradeSide.Buy : ProtoOATradeSide.Sell;
            var sourcePrice = _Order.Price;

            // Price is overwritten before it is checked, so both early exits below must restore
            // sourcePrice.
            _Order.Price = _Informer.GetActualPrice(_Order.SymbolName, side);
            if (_Order.Price == 0)
            {
                _Order.Price = sourcePrice;

                Logger.Error($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"AutoLevelSlTp: Actual price not found for {_Order.SymbolName}");
                return true;
            }

            var distance = Math.Abs(_Order.Price - sourcePrice);
            // Moves smaller than one pip, as measured by the informer, are ignored to avoid
            // needless corrections.
            if (_Informer.GetPriceInPips(_Order.SymbolName, distance) < 1)
            {
                _Order.Price = sourcePrice;
                return true;
            }

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Actual price has been changed: from {sourcePrice} to {_Order.Price}");

            if (_Order.StopLoss != 0)
            {
                var original = _Order.StopLoss;

                // Example for a buy at 1.1000 with SL 1.0950 and live price 1.1010: the distance
                // is 0.0050 and the new SL is 1.0960. A sell mirrors this above the price.
                distance = side == ProtoOATradeSide.Buy ? sourcePrice - _Order.StopLoss : _Order.StopLoss - sourcePrice;
                _Order.StopLoss = side == ProtoOATradeSide.Buy ? _Order.Price - distance : _Order.Price + distance;

                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"SL corrected: from {original} to {_Order.StopLoss}");
            }

            if (_Order.TakeProfit != 0)
            {
                var original = _Order.TakeProfit;

                // Example for a buy at 1.1000 with TP 1.1100 and live price 1.1010: the distance
                // is 0.0100 and the new TP is 1.1110.
                distance = side == ProtoOATradeSide.Buy ? _Order.TakeProfit - sourcePrice : sourcePrice - _Order.TakeProfit;
                _Order.TakeProfit = side == ProtoOATradeSide.Buy ? _Order.Price + distance : _Order.Price - distance;

                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"TP corrected: from {original} to {_Order.TakeProfit}");
            }

            return true;
        }
    }
}
