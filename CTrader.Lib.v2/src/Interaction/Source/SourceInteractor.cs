using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logger;
using Common.Primitives.Enums;
using CTrader.Api.v2;
using CTrader.Lib.v2.Tasks;
using CTrader.Lib.v2.Tasks.File;

namespace CTrader.Lib.v2.Interaction.Source
{
    /// <summary>
    /// The Source role: turns the account's position and pending order changes into tasks and
    /// raises SendTaskEvent with each. With a pips level set, a new position is held back (its id
    /// kept in PipsLevelCollection) until it is that far in profit or loss; each open task counts
    /// in the open-orders track.
    /// </summary>
    public class SourceInteractor : BaseInteractor, ISourceOrderInformer
    {
        public SourceInteractor(Func<OpenClient, IEnumerable<IDisposable>> subscribe)
            : base(RoleType.Source, subscribe)
        {
        }

        public event Action<TaskFileModel> SendTaskEvent;

        protected override Task OnPositionUpdates(UpdatePositionModel model)
        {
            var level = GetSettings<PipsLevelSettings>();
            var waiting = GetSettings<PipsLevelCollection>();
            var isOpen = model.Type == OperationType.Open || model.Type == OperationType.Execution;

            if (waiting != null && (level?.IsProfit == true || level?.IsLoss == true) && isOpen)
            {
                SetSettings(waiting.SetField(waiting.GetValue().Append(model.Id).ToList()));
                return Task.CompletedTask;
            }

            // A held-back position is not on the receivers yet: its changes are not sent, and
            // closing it ends the wait.
            if (waiting != null && waiting.GetValue().Contains(model.Id))
            {
                if (model.Type == OperationType.Delete)
                    SetSettings(waiting.SetField(waiting.GetValue().Where(id => id != model.Id).ToList()));

                return Task.CompletedTask;
            }

            SendPosition(model);
            return Task.CompletedTask;
        }

        protected override void OnTick(UpdatePositionModel model)
        {
            base.OnTick(model);

            var waiting = GetSettings<PipsLevelCollection>();
            if (waiting == null || !waiting.GetValue().Contains(model.Id) || !IsPipsLevelReached(model))
                return;

            SetSettings(waiting.SetField(waiting.GetValue().Where(id => id != model.Id).ToList()));
            SendPosition(new UpdatePositionModel { New = model.New, Type = OperationType.Open });
        }

        protected override Task OnOrderUpdates(UpdatePendingOrderModel model)
        {
            var taskModel = new TaskPendingOrderModel();
            Send(taskModel, model.Symbol, () => taskModel.SetOrder(model));
            return Task.CompletedTask;
        }

        /// <summary>
        /// A position opened by a pending order goes as an open marked IsPositionFromPending.
        /// </summary>
        private void SendPosition(UpdatePositionModel model)
        {
            var isExecution = model.Type == OperationType.Execution;
            if (isExecution)
                model.Type = OperationType.Open;

            var taskModel = new TaskPositionModel();
            Send(taskModel, model.Symbol, () =>
            {
                taskModel.SetOrder(model);
                taskModel.Task.IsPositionFromPending = isExecution;
            });
        }

        /// <summary>
        /// Completes the task with the account and source, converts volumes to lots and raises
        /// SendTaskEvent; a change that makes no valid task is logged and dropped.
        /// </summary>
        private void Send(ITaskModel taskModel, string symbolName, Action setOrder)
        {
            try
            {
                setOrder();
                taskModel.SetAccountInfo(Session.Account);
                taskModel.SetSourceInfo(Session.Info.TerminalName);
                taskModel.LotCorrection(Session.Account.Symbols.First(s => s.Name == symbolName).Data.LotSize);
            }
            catch (Exception ex)
            {
                Logger.Error(Session.Info.TerminalName, LoggerTag.CT_Error, ex, "Task not built");
                return;
            }

            var task = taskModel.Task;
            task.Update();

            // Counting mode counts this open before the filter compares; decrement mode lowers
            // the number still to skip after it.
            var track = task.IsOpenTask() ? GetSettings<OpenOrdersTrackSettings>() : null;
            var isTracked = track != null && OpenOrdersTrackSettings.Parse(track.Field.Settings).ContainsKey(task.SymbolName);
            if (isTracked && !track.Field.IsDecrementMode)
                SetSettings(track.SetField(task.SymbolName));

            SendTaskEvent?.Invoke(task);

            if (isTracked && track.Field.IsDecrementMode)
                SetSettings(track.SetField(task.SymbolName));
        }

        private bool IsPipsLevelReached(UpdatePositionModel model)
        {
            var level = GetSettings<PipsLevelSettings>();
            if (level == null)
                return false;

            // GetActualPrice gives the price a position of that side closes at.
            var side = model.New.Direction == nameof(ProtoOATradeSide.Buy) ? ProtoOATradeSide.Buy : ProtoOATradeSide.Sell;
            var sign = side == ProtoOATradeSide.Buy ? 1 : -1;
            var profitPips = GetPriceInPips(model.New.Symbol, (GetActualPrice(model.New.Symbol, side) - model.New.Price) * sign);

            return (level.IsProfit && profitPips >= level.Pips) || (level.IsLoss && -profitPips >= level.Pips);
        }

        public int GetOpenOrdersTrack(string symbol)
        {
            var track = GetSettings<OpenOrdersTrackSettings>();
            return track != null && track.GetValue().TryGetValue(symbol, out var count) ? count : 0;
        }
    }
}
