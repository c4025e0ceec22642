/*
 * Stores pip levels as semicolon-separated text that is read back as a sequence of distinct
 * positive numbers.
 */
using System.Collections.Generic;
using System.Linq;


namespace CTrader.Lib.v2.Interaction.Source
{
    public class PipsLevelCollection : ICtSettings<PipsLevelCollection, string, IEnumerable<long>>
    {
        public string Field { get; set; }

        public IEnumerable<long> GetValue()
        {
            // Unparsable entries become 0 and are then filtered out, so "10;x;-5;10;20" yields 10,
            // 20.
            return Field
                .Split(new[] {';'}, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(v => long.TryParse(v, out long pips) ? pips : 0)
                .Where(v => v > 0)
                .Distinct();
        }

        public PipsLevelCollection SetField(IEnumerable<long> pips)
        {
            Field = string.Join(";", pips.Select(pip => pip.ToString()));
            return this;
        }
    }
}
