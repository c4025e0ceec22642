/*
 * Keeps per-symbol integer counters as "symbol:count" pairs joined by semicolons, stored in one of
 * two strings picked by a mode flag. GetValue parses the active string, and SetField either
 * replaces it from a dictionary or adjusts one symbol and writes the whole map back. Set
 * IsDecrementMode before reading or writing, because it decides which string is touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CTrader.Lib.v2.Interaction.Source
{
    public class OpenOrdersTrackSettings : ICtSettings<OpenOrdersTrackSettings, OpenOrdersTrackSettings.Model, Dictionary<string, int>>
    {
        public Model Field { get; set; } = new Model();
        public class Model
        {
            public bool IsDecrementMode { get; set; } = false;

            /// <summary>
            /// Routes to Settings in decrement mode and to Counters otherwise, so the two strings
            /// hold separate maps.
            /// </summary>
            public string Value
            {
                get
                {
                    if (IsDecrementMode)
                        return Settings;

                    return Counters;

                }
                set
                {
                    if (IsDecrementMode)
                        Settings = value;
                    else
                        Counters = value;
                }
            }

            public string Counters { get; set; } = string.Empty;

            public string Settings { get; set; } = string.Empty;
        }


        /// <summary>
        /// Parts without exactly one colon are dropped and bad numbers become 0, e.g.
        /// "EURUSD:2;GBPUSD:x;bad" gives EURUSD=2, GBPUSD=0; a repeated symbol makes ToDictionary
        /// throw.
        /// </summary>
        public static Dictionary<string, int> Parse(string field)
        {
            return field
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split(new[] { ':' }))
                .Where(split => split.Length == 2)
                .ToDictionary(split => split.First(), split => int.TryParse(split.Last(), out var value) ? value : 0);
        }

        public Dictionary<string, int> GetValue()
        {
            return Parse(Field.Value);
        }

        public OpenOrdersTrackSettings SetField(Dictionary<string, int> counters)
        {
            Field.Value = string.Join(";", counters.Select(counter => string.Format("{0}:{1}", counter.Key, counter.Value)));
            return this;
        }

        public OpenOrdersTrackSettings SetField(string symbol)
        {
            var counters = GetValue();
            // Decrementing an absent symbol changes nothing; an entry reaching zero is removed
            // rather than stored as 0.
            if (Field.IsDecrementMode)
            {
                if (counters.ContainsKey(symbol))
                {
                    counters[symbol]--;
                    if (counters[symbol] == 0)
                        counters.Remove(symbol);
                }

            }
            else
            {
                if (!counters.ContainsKey(symbol))
                {
                    // For example "EURUSD:2" with EURUSD becomes "EURUSD:3", and a new symbol
                    // starts at 1.
                    counters.Add(symbol, 1);
                }
                else
                {
                    counters[symbol]++;
                }
            }

            Field.Value = string.Join(";", counters.Select(counter => string.Format("{0}:{1}", counter.Key, counter.Value)));
            return this;
        }
    }
}
