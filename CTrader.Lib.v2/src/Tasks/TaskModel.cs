/*
 * Builds the shared TaskFileModel for a change to an order or position described by old, new and
 * diff snapshots. Subclasses implement SetOrder by calling SetCommon, then adding flags and the
 * Operation, then PostValidation, which throws if a required field is still empty. SetAccountInfo
 * and SetSourceInfo fill the account and origin fields, and LotCorrection rescales the volumes.
 */
using System;
using System.Collections.Generic;
using Common.Dependency;
using CTrader.Api.v2.Helpers;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Trading;
using CTrader.Lib.v2.Trading.Info;
using Microsoft.Extensions.DependencyInjection;
using OperationType = CTrader.Lib.v2.Interaction.OperationType;

namespace CTrader.Lib.v2.Tasks
{
    public abstract class TaskModel<T> : ITaskModel where T : BaseOrderInfo
    {
        public TaskFileModel Task { get; protected set; } = new TaskFileModel();

        public abstract void SetOrder(UpdateModel<T> model);

        public void SetAccountInfo(AccountModel model)
        {
            Task.AccountBalance = model.Balance;
            Task.AccountEquity = model.Equity;
            Task.AccountNumber = model.Trader.TraderLogin;
            // Integer division drops any fraction of the cent-based leverage, e.g. 5000 gives 50
            // and 150 gives 1.
            Task.Leverage = model.Trader.LeverageInCents / 100;
        }

        public void SetSourceInfo(string sourceTerminal)
        {
            Task.SourceTerminal = sourceTerminal;
        }

        protected void SetCommon(OperationType type, T old, T @new, T diff, IReadOnlyList<string> diffList)
        {
            if (old == null && @new == null)
            {
                throw new NullReferenceException($"{type}: {nameof(old)} and {nameof(@new)} are null");
            }


            Task.Price = @new?.Price ?? old.Price;
            Task.Ticket = @new?.Id.ToString() ?? old.Id.ToString();
            // Volumes come from the old snapshot when it has one, otherwise from the new. E.g. old
            // 2.0, new 1.5, diff -0.5 gives PreviousVolume 2.0 and Volume 0.5, while an open with
            // only new 1.0 gives 1.0 for both.
            Task.PreviousVolume = old != null && old.Volume != 0 ? old.Volume : @new?.Volume ?? 0;

            Task.Volume = diff != null ? Math.Abs(diff.Volume) : @new != null && @new.Volume != 0 ? @new.Volume : Task.PreviousVolume;

            // A zero diff, as when only SL or TP moved, would leave Volume at 0, so it falls back
            // to PreviousVolume and the lots compare equal.
            if (Task.Volume == 0)
            {
                Task.Volume = Task.PreviousVolume;
            }

            Task.SymbolName = old?.Symbol ?? @new?.Symbol;

            switch (type)
            {
                // Open leaves Operation unset; each subclass builds it from the new snapshot's
                // direction.
                case OperationType.Open:
                    {
                        if (@new == null)
                        {
                            throw new NullReferenceException($"{type}: {nameof(@new)} is null");
                        }

                        Task.Comment = @new.Comment ?? string.Empty;
                        // ToLocalTime keeps the instant, and AddHours then shifts it by the local
                        // offset hours, so the seconds read as local wall-clock time when taken as
                        // UTC; e.g. 12:00 UTC in a +3 zone is stored as 15:00.
                        Task.OpenTimeSeconds = @new.OpenTime.ToLocalTime().AddHours(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours).ToUnixTimeSeconds();
                        Task.StopLoss = @new.StopLoss;
                        Task.TakeProfit = @new.TakeProfit;
                        break;
                    }

                case OperationType.Modify:
                    {
                        if (diff == null)
                        {
                            throw new NullReferenceException($"{type}: {nameof(diff)} is null");
                        }

                        Task.Operation = "MODIFY";
                        Task.StopLoss = @new.StopLoss;
                        Task.TakeProfit = @new.TakeProfit;
                        break;
                    }

                case OperationType.Delete:
                    {
                        Task.Operation = "DELETE";
                        break;
                    }
            }
        }

        protected void PostValidation(OperationType type)
        {
            // Runs after the subclass has set Operation; each blank or zero field throws
            // NullReferenceException naming that field.
            if (string.IsNullOrWhiteSpace(Task.Ticket))
            {
                throw new NullReferenceException($"{type}: {nameof(Task.Ticket)} is null");
            }

            if (string.IsNullOrWhiteSpace(Task.SymbolName))
            {
                throw new NullReferenceException($"{type}: {nameof(Task.SymbolName)} is null");
            }

            if (Task.PreviousVolume.IsZero())
            {
                throw new NullReferenceException($"{type}: {nameof(Task.PreviousVolume)} is 0");
            }

            if (Task.Volume.IsZero())
            {
                throw new NullReferenceException($"{type}: {nameof(Task.Volume)} is 0");
            }

            if (string.IsNullOrWhiteSpace(Task.Operation))
            {
                throw new NullReferenceException($"{type}: {nameof(Task.Operation)} are null");
            }
        }

        public void LotCorrection(long lotSize)
        {
            // Volumes pass through MonetaryConverter.ToMonetary, are divided by lotSize and
            // rounded to two decimals; e.g. a monetary 150000 with lotSize 100000 gives 1.5, and
            // any result under 0.005 becomes 0.
            Task.PreviousVolume = Math.Round((double)MonetaryConverter.ToMonetary(Task.PreviousVolume) / lotSize, 2);
            Task.Volume = Math.Round((double)MonetaryConverter.ToMonetary(Task.Volume) / lotSize, 2);
        }
    }
}
