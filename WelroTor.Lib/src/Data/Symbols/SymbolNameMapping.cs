using System.Collections.Generic;
using System.Linq;

namespace WelroTor.Lib.Data.Symbols
{
    /// <summary>
    /// Names that stand for one instrument at different brokers, such as "XAUUSD" and "GOLD".
    /// </summary>
    public class SymbolNameMapping : List<string>
    {
        public const string SEPARATOR = " = ";

        public override string ToString() => string.Join(SEPARATOR, this);

        public override bool Equals(object obj) => obj is SymbolNameMapping other && this.SequenceEqual(other);

        public override int GetHashCode() => Count;
    }

    /// <summary>
    /// The groups of symbol aliases. The text form ends each group, its names joined by " = ",
    /// with ';'.
    /// </summary>
    public class SymbolNameMappingList : List<SymbolNameMapping>
    {
        public const char SEPARATOR = ';';

        public SymbolNameMappingList Clone()
        {
            var clone = new SymbolNameMappingList();
            foreach (var mapping in this)
            {
                var copy = new SymbolNameMapping();
                copy.AddRange(mapping);
                clone.Add(copy);
            }
            return clone;
        }

        /// <summary>
        /// Replaces the groups with those of the text; a group needs two names at least.
        /// </summary>
        public void CopyFrom(string text)
        {
            Clear();
            foreach (var group in (text ?? string.Empty).Split(SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var mapping = new SymbolNameMapping();
                mapping.AddRange(group.Split(SymbolNameMapping.SEPARATOR.Trim(), System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries));
                if (mapping.Count >= 2)
                    Add(mapping);
            }
        }

        public override string ToString() => string.Concat(this.Select(mapping => mapping + SEPARATOR.ToString()));
    }
}
