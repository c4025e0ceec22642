/*
 * Limits order volume. Open orders outside the configured minimum or maximum lot size are refused,
 * and when a maximum lot sum is set, the predicted total of lots after this order is checked. A
 * modification from a pending order is also checked when pending orders count towards the sum;
 * instead of being refused, its volume is reset to the ticket's current volume.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class LotSize_ReceiverPostFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public LotSize_ReceiverPostFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            bool IsConsiderAndModifyFromPending() =>
                _Data.ConsiderPendingInMaxLotSum && _Order.IsModifyFromCtPendingTask();
            var isOpenTaskFile = _Order.IsOpenTask();

            // A limit of 0 disables that bound, and the bounds apply only to open tasks.
            if (isOpenTaskFile && _Data.MinLotSize != 0 && _Order.Volume < (double)_Data.MinLotSize)
            {
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Lot size: {_Order.Volume} is less than min lot size: {_Data.MinLotSize}");
                return false;
            }

            if (isOpenTaskFile && _Data.MaxLotSize != 0 && _Order.Volume > (double)_Data.MaxLotSize)
            {
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Lot size: {_Order.Volume} is greater than max lot size: {_Data.MaxLotSize}");
                return false;
            }

            if (_Data.MaxLotSum == 0)
                return true;

            if (!isOpenTaskFile && !IsConsiderAndModifyFromPending())
                return true;

            var predictedLotSum = _Informer.GetSumLots(_Data.ConsiderPendingInMaxLotSum) + _Order.Volume;
            // Subtracting the ticket's current volume counts only the change: a sum of 5, new
            // volume 2 and current volume 1.5 give 5.5.
            if (IsConsiderAndModifyFromPending())
                predictedLotSum -= _Informer.GetCurrentLotVolume(_Order.Ticket);
            if (predictedLotSum <= (double)_Data.MaxLotSum)
                return true;

            Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Lots sum predict: {predictedLotSum} more than the maximum allowed: {_Data.MaxLotSum}");

            if (!IsConsiderAndModifyFromPending())
                return false;

            var currentLotVolume = _Informer.GetCurrentLotVolume(_Order.Ticket);

            // A current volume of 0 lets the order through with its volume unchanged.
            if (currentLotVolume == 0d)
                return true;

            Logger.Info(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Lot: {_Order.Volume} return to previous: {currentLotVolume}");
            _Order.Volume = currentLotVolume;

            return true;
        }
    }
}
