/*
 * Filters orders by magic number using the expert's allowed and disallowed magic number
 * collections. When both are empty, every order passes.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class MagicNumber_ReceiverPreFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public MagicNumber_ReceiverPreFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            // Starts as allowed, so an expert with no configured lists keeps every order.
            var flag = true;

            // An allow list takes priority. When it has entries, the disallow list is ignored.
            if (_Data.AllowedMagicNumbers.Count > 0)
            {
                flag = _Data.AllowedMagicNumbers.Contains(_Order.MagicNumber);
            }
            else if (_Data.DisallowedMagicNumbers.Count > 0)
            {
                // For example, with no allowed numbers and 42 disallowed, an order with magic
                // number 42 is rejected while 7 passes.
                flag = !_Data.DisallowedMagicNumbers.Contains(_Order.MagicNumber);
            }

            if (!flag)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Magic number: {_Order.MagicNumber} is not allowed to copy");

            return flag;
        }
    }
}
