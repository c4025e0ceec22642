/*
 * When enabled, scales a receiver task's volume and previous volume by the ratio of the account
 * leverage from the informer to the leverage recorded on the task. It always returns true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;


namespace CTrader.Lib.v2.Pipelines.Receiver
{
    internal class ConsiderLeverage_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IReceiverOrderInformer>
    {
        public ConsiderLeverage_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IReceiverOrderInformer informer)
            : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            if (!_Data.IsEnableSourceLeverage)
            {
                return true;
            }

            var leverage = _Informer.GetLeverage();
            // Example: account leverage 500 and task leverage 100 give a multiplier of 5, so 0.2
            // lots becomes 1.0. The cast makes this a floating-point division.
            double volumeMultiplier = (double)leverage / _Order.Leverage;

            _Order.Volume *= volumeMultiplier;
            _Order.PreviousVolume *= volumeMultiplier;

            Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Consider provider's leverage applied. Source leverage: {_Order.Leverage}; Current leverage: {leverage}; Result lot: {_Order.Volume}");

            return true;
        }
    }
}
