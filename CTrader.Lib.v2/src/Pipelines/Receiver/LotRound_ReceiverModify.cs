/*
 * Fits a task's volume to its symbol's volume step and minimum lot. Both come from the informer's
 * symbol data in units, divided by LotSize to get lots. It returns false only when the symbol is
 * missing from the collection. For volumes below the minimum, it restores the live volume on
 * modify-from-pending tasks and raises the volume to the minimum on open and partial tasks. All
 * other task kinds keep the low volume.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;

using System;
using System.Linq;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class LotRound_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public LotRound_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            var symbol = _Informer.GetSymbolCollection().FirstOrDefault(x => x.Name == _Order.SymbolName);
            if (symbol == null)
            {
                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Lot round did not find a matching symbol, original symbol: {_Order.SymbolName}");
                return false;
            }

            // Example: MinVolume 1000, StepVolume 1000 and LotSize 100000 give a minimum of 0.01
            // lots and a step of 0.01.
            var minLot = (double)symbol.Data.MinVolume / symbol.Data.LotSize;
            var volumeStep = (double)symbol.Data.StepVolume / symbol.Data.LotSize;

            // Trims floating-point noise left by earlier multiplications to 8 decimals before
            // snapping to the step.
            _Order.Volume = Math.Round(_Order.Volume, 8, MidpointRounding.AwayFromZero);

            var volume = _Order.Volume;
            // Snaps to the nearest step. Example: 0.137 / 0.01 = 13.7, which rounds to 14, giving
            // 0.14. Exact midpoints use .NET's default round-half-to-even.
            _Order.Volume = Math.Round(_Order.Volume / volumeStep) * volumeStep;
            if (volume != _Order.Volume)
            {
                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Lot rounded: {volume} to {_Order.Volume}; {_Order.SymbolName} step: {volumeStep:f2}");
            }

            if (_Order.Volume >= minLot)
            {
                return true;
            }

            if (_Order.IsModifyFromCtPendingTask())
            {
                // The volume currently on the account for this ticket, as reported by the
                // informer.
                var currentVolume = _Informer.GetCurrentLotVolume(_Order.Ticket);
                // With nothing to restore, the rounded below-minimum volume is kept.
                if (currentVolume == 0)
                {
                    return true;
                }

                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Min lot volume is {minLot}: {_Order.Volume} return to previous: {currentVolume}");

                _Order.Volume = currentVolume;
                return true;
            }

            // Tasks such as full closes keep the below-minimum volume.
            if (!_Order.IsOpenTask() && !_Order.IsPartialCloseTask() && !_Order.IsPartialOpenTask())
            {
                return true;
            }

            volume = _Order.Volume;

            _Order.Volume = minLot;

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Lot correction: {volume} to min {minLot}");

            return true;
        }
    }
}
