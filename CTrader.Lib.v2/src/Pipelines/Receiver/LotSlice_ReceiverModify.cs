/*
 * Caps the volume of open, partial close and partial open tasks at the configured maximum order
 * size, where zero means no cap. The task is not split; its volume is simply lowered to the cap.
 * For example, a maximum of 5 turns 7.3 lots into 5. It always returns true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;

using System;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class LotSlice_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public LotSlice_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            if (_Data.MaximumOrderSize == 0 || _Order.Volume <= _Data.MaximumOrderSize)
            {
                return true;
            }

            if (!_Order.IsOpenTask() && !_Order.IsPartialCloseTask() && !_Order.IsPartialOpenTask())
            {
                return true;
            }

            var volume = _Order.Volume;
            // The cap is rounded to 8 decimals before being assigned.
            _Order.Volume = Math.Round((double)_Data.MaximumOrderSize, 8);

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Enabled maximum order size: {_Data.MaximumOrderSize}, Lot: {volume} reduced to {_Order.Volume}");

            return true;
        }
    }
}
