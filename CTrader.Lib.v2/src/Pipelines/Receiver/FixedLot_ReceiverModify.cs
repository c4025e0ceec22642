/*
 * Forces the order volume to the configured lot size when fixed lots are enabled and logs the old
 * and new values. Handle mutates the order in place and never stops the pipeline.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;


namespace CTrader.Lib.v2.Pipelines.Receiver
{
    /// <summary>
    /// Replaces the computed volume with the configured lot size whatever earlier steps produced.
    /// </summary>
    public class FixedLot_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public FixedLot_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            if (!_Data.UseFixedLot)
            {
                return true;
            }

            var original = _Order.Volume;

            // Any scaling made by earlier steps is discarded here, and steps run after this one
            // act on the fixed value.
            _Order.Volume = (double)_Data.LotSize;

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Lot fixed applied: {original} to {_Order.Volume}");

            return true;
        }
    }
}
