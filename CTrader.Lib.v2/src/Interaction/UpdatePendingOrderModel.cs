/*
 * Builds the pending-order diff for UpdateModel. It fills a fresh PendingOrderInfo with each field
 * that differs between the two snapshots and adds that field's name to DiffList. Fields that did
 * not change keep the defaults of the new object. Only names listed in DiffList are printed, so
 * those defaults never appear in the text.
 */
using System;

namespace CTrader.Lib.v2.Interaction
{
    public class UpdatePendingOrderModel : UpdateModel<Trading.Info.PendingOrderInfo>
    {
        protected override Trading.Info.PendingOrderInfo InitDiff(Trading.Info.PendingOrderInfo old, Trading.Info.PendingOrderInfo @new)
        {
            var diff = new Trading.Info.PendingOrderInfo();

            if (old.Id != @new.Id)
            {
                diff.Id = @new.Id;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.Id));
            }

            if (old.Volume != @new.Volume)
            {
                // Volume is stored as a change, not the new value. Old 100000 and new 150000 give
                // 50000, and a reduction gives a negative number.
                diff.Volume = @new.Volume - old.Volume;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.Volume));
            }

            if (old.Price != @new.Price)
            {
                diff.Price = @new.Price;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.Price));
            }

            if (old.StopLoss != @new.StopLoss)
            {
                diff.StopLoss = @new.StopLoss;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.StopLoss));
            }

            if (old.TakeProfit != @new.TakeProfit)
            {
                diff.TakeProfit = @new.TakeProfit;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.TakeProfit));
            }

            if (old.Comment != @new.Comment)
            {
                diff.Comment = @new.Comment;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.Comment));
            }

            if (old.Expiry != @new.Expiry)
            {
                diff.Expiry = @new.Expiry;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.Expiry));
            }

            if (old.Type != @new.Type)
            {
                diff.Type = @new.Type;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.Type));
            }

            // A change to the expiry flag is recorded separately from a change to the expiry time,
            // so either can show up alone.
            if (old.IsExpiryEnabled != @new.IsExpiryEnabled)
            {
                diff.IsExpiryEnabled = @new.IsExpiryEnabled;
                DiffList.Add(nameof(Trading.Info.PendingOrderInfo.IsExpiryEnabled));
            }

            return diff;
        }
    }
}
