/*
 * Turns a pending-order change into a task flagged IS_PENDING_BASE. The operation name is built
 * from direction and order type, and the expiry is carried as Unix seconds; the task is then
 * validated.
 */
using System;
using CTrader.Api.v2.Helpers;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Trading;
using CTrader.Lib.v2.Trading.Info;

namespace CTrader.Lib.v2.Tasks
{
    public class TaskPendingOrderModel : TaskModel<PendingOrderInfo>
    {
        public override void SetOrder(UpdateModel<PendingOrderInfo> model)
        {
            SetCommon(model.Type, model.Old, model.New, model.Diff, model.DiffList);
            Task.CtFlags |= CtFlags.IS_PENDING_BASE;

            switch (model.Type)
            {
                case OperationType.Open:
                    {
                        // E.g. direction "Buy" with type "Limit" gives "BUY_LIMIT", the form
                        // IsLimit and IsStop compare against.
                        Task.Operation = $"{model.New.Direction.ToUpper()}_{model.New.Type.ToUpper()}";
                        Task.ExpirationTime = model.New.Expiry.ToUnixTimeSeconds() > 0 ? model.New.Expiry.ToUnixTimeSeconds() : 0;
                        break;
                    }

                case OperationType.Modify:
                    {
                        // For a pending modify, the full new volume replaces the diff-based value
                        // from SetCommon.
                        Task.Volume = model.New.Volume;
                        Task.ExpirationTime = model.New.Expiry.ToUnixTimeSeconds() > 0 ? model.New.Expiry.ToUnixTimeSeconds() : 0;
                        break;
                    }
            }

            // Catches any negative expiry left by other branches, so the field ends at zero or
            // above.
            if (Task.ExpirationTime < 0)
            {
                Task.ExpirationTime = 0;
            }

            PostValidation(model.Type);
        }
    }
}
