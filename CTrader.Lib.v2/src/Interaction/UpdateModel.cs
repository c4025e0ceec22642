/*
 * Compares an old and a new snapshot of a position or pending order and reports what changed.
 * Setting New computes Diff: when both snapshots exist, a subclass builds it from the changed
 * fields and records their names in DiffList; otherwise Diff is whichever snapshot is present.
 * ToString(lotSize) prints the recorded names and values by reflection. When nothing was recorded,
 * it prints a short type line instead.
 */
using CTrader.Api.v2.Helpers;
using CTrader.Lib.v2.Trading.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CTrader.Lib.v2.Interaction
{
    public abstract class UpdateModel<T> where T : BaseOrderInfo
    {
        private T _new;

        protected abstract T InitDiff(T old, T @new);

        public string Symbol => Diff?.Symbol ?? New?.Symbol ?? Old?.Symbol ?? string.Empty;
        public string Label => Diff?.Label ?? New?.Label ?? Old?.Label ?? string.Empty;
        /// <summary>
        /// Id skips Diff, because InitDiff sets an id on Diff only when the id changed.
        /// </summary>
        public long Id => New?.Id ?? Old?.Id ?? 0;

        public List<string> DiffList { get; } = new List<string>();
        public T Old { get; set; }
        public T New
        {
            get => _new;
            // Only this setter computes Diff, so Old must be assigned before New. Changing Old
            // afterwards leaves Diff stale.
            set
            {
                _new = value;

                if (Old == null && New == null)
                {
                    return;
                }

                // Snapshots that compare equal with == leave Diff as it was.
                if (Old == New)
                {
                    return;
                }
                
                if (Old != null && New != null)
                {
                    Diff = InitDiff(Old, New);
                }

                // Without an old snapshot, Diff is the new one, but DiffList stays empty, so
                // ToString uses the short form.
                if (Old == null)
                {
                    Diff = New;
                }

                if (New == null)
                {
                    Diff = Old;
                }
            }
        }

        public T Diff { get; protected set; }
        public bool HasDiff => DiffList.Any();

        public OperationType Type { get; set; }

        private string StringifyDiff(long lotSize)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append($"[{Type.ToString()}]:");

            foreach (PropertyInfo property in Diff.GetType().GetProperties().Where(p => DiffList.Contains(p.Name)))
            {
                string propertyName = property.Name;
                object propertyValue = property.GetValue(Diff);

                // Volume is converted with ToMonetary and divided by the lot size, rounded to two
                // decimals, so it reads in lots.
                if (propertyName == nameof(Trading.Info.PositionInfo.Volume))
                {
                    propertyValue = Math.Round((double)((double)propertyValue).ToMonetary() / lotSize, 2);
                }

                builder.Append($" {propertyName} = {propertyValue};");
            }

            return builder.ToString();
        }

        public string ToString(long lotSize)
        {
            if (HasDiff)
            {
                return StringifyDiff(lotSize);
            }

            // Open and Delete report the id; any other type without recorded changes reads
            // "without changes".
            return Type == OperationType.Open || Type == OperationType.Delete
                ? $"{Type}, id = {Id}"
                : $"{Type}, without changes";
        }
    }
}
