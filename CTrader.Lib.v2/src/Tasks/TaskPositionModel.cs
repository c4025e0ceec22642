/*
 * Turns a position change into a task flagged IS_MARKET_BASE. Its Operation is the trade
 * direction, DELETE for a reduced volume, or the MODIFY set by SetCommon.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Trading;
using CTrader.Lib.v2.Trading.Info;

namespace CTrader.Lib.v2.Tasks
{
    public class TaskPositionModel : TaskModel<PositionInfo>
    {
        public override void SetOrder(UpdateModel<PositionInfo> model)
        {
            SetCommon(model.Type, model.Old, model.New, model.Diff, model.DiffList);
            Task.CtFlags |= CtFlags.IS_MARKET_BASE;

            // The position id from SetCommon is saved in PositionId before Ticket is switched to
            // the order id, taken from New when present and otherwise from Old.
            Task.PositionId = Task.Ticket;
            if (model.New?.OrderId != 0 || model.Old?.OrderId != 0)
            {
                Task.Ticket = model.New?.OrderId.ToString() ?? model.Old?.OrderId.ToString();
            }

            switch (model.Type)
            {
                case OperationType.Open:
                    {
                        Task.Operation = $"{model.New.Direction.ToUpper()}";
                        break;
                    }

                case OperationType.Modify:
                    {
                        if (model.DiffList.Contains("Volume"))
                        {
                            // E.g. old 1.0, new 1.5, diff 0.5 gives Volume 0.5 against
                            // PreviousVolume 1.0 with the direction as Operation, which the
                            // receiver's Update classifies as PartialOpen.
                            if (model.Diff.Volume > 0)
                            {
                                // IS_MARKET_BASE is kept alongside. The receiver needs
                                // IS_PARTIAL_OPEN together with a market operation.
                                Task.CtFlags |= CtFlags.IS_PARTIAL_OPEN;
                                Task.Operation = $"{model.New.Direction.ToUpper()}";
                            }
                            else if (model.Diff.Volume < 0)
                            {
                                // A reduced volume becomes DELETE with unequal lots, which the
                                // receiver's Update turns into PartialClose.
                                Task.Operation = "DELETE";
                            }
                        }

                        break;
                    }
            }

            PostValidation(model.Type);
        }
    }
}
