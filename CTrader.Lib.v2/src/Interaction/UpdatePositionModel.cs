/*
 * Builds the position diff for UpdateModel the same way as for pending orders, but compares only
 * Id, Volume, StopLoss, TakeProfit and Comment.
 */
namespace CTrader.Lib.v2.Interaction
{
    public class UpdatePositionModel : UpdateModel<Trading.Info.PositionInfo>
    {
        protected override Trading.Info.PositionInfo InitDiff(Trading.Info.PositionInfo old, Trading.Info.PositionInfo @new)
        {
            Trading.Info.PositionInfo diff = new Trading.Info.PositionInfo();

            if (old.Id != @new.Id)
            {
                diff.Id = @new.Id;
                DiffList.Add(nameof(Trading.Info.PositionInfo.Id));
            }

            if (old.Volume != @new.Volume)
            {
                // As with pending orders, volume is stored as a change. Old 30000 and new 10000
                // give -20000.
                diff.Volume = @new.Volume - old.Volume;
                DiffList.Add(nameof(Trading.Info.PositionInfo.Volume));
            }

            if (old.StopLoss != @new.StopLoss)
            {
                diff.StopLoss = @new.StopLoss;
                DiffList.Add(nameof(Trading.Info.PositionInfo.StopLoss));
            }

            if (old.TakeProfit != @new.TakeProfit)
            {
                diff.TakeProfit = @new.TakeProfit;
                DiffList.Add(nameof(Trading.Info.PositionInfo.TakeProfit));
            }

            if (old.Comment != @new.Comment)
            {
                diff.Comment = @new.Comment;
                DiffList.Add(nameof(Trading.Info.PositionInfo.Comment));
            }

            return diff;
        }
    }
}
