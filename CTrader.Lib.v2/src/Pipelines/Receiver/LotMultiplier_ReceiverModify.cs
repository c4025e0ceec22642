/*
 * Scales the order volume by a receiver-wide factor held as a decimal setting and logs the
 * product. It never stops the pipeline.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;


namespace CTrader.Lib.v2.Pipelines.Receiver
{
    /// <summary>
    /// Receiver-wide multiplier. The decimal comparison makes 1 exact. Unlike the source step,
    /// PreviousVolume is not scaled.
    /// </summary>
    public class LotMultiplier_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public LotMultiplier_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            // The decimal compare skips the step only for exactly 1. Any other value, including 0,
            // is applied.
            if (_Data.LotMultiplier == 1.0M)
            {
                return true;
            }

            var original = _Order.Volume;

            // Example: volume 0.3 with factor 2.5 gives 0.75, computed in double after the cast.
            _Order.Volume *= (double)_Data.LotMultiplier;

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Lot multiplier applied: {original} * {_Data.LotMultiplier} = {_Order.Volume}");

            return true;
        }
    }
}
