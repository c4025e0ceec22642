using System;
using System.Collections.Generic;
using System.Linq;

namespace WelroTor.Lib.Data.Symbols
{
    /// <summary>
    /// A list of texts (symbols, magic numbers) whose text form, each item followed by ';', is
    /// what the expert advisor reads.
    /// </summary>
    public class MqlCompatibleList : List<string>
    {
        public const char SEPARATOR = ';';

        public MqlCompatibleList Clone()
        {
            var clone = new MqlCompatibleList();
            clone.AddRange(this);
            return clone;
        }

        /// <summary>
        /// Replaces the items with those of the text; null or empty text leaves the list empty.
        /// </summary>
        public void CopyFrom(string text)
        {
            Clear();
            if (text != null)
                AddRange(text.Split(SEPARATOR, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }

        public override string ToString() => string.Concat(this.Select(item => item + SEPARATOR));

        public override bool Equals(object obj) => obj is MqlCompatibleList other && this.SequenceEqual(other);

        public override int GetHashCode() => Count;
    }
}
