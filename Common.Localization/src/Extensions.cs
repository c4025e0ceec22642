/*
 * Builds a new dictionary whose entries are inserted in ascending key order, leaving the input
 * dictionary unchanged.
 */
using System.Linq;

namespace Common.Localization
{
    public static class Extensions
    {
        public static System.Collections.Generic.Dictionary<string, LocalizationLanguages> LocalizationSort(this System.Collections.Generic.Dictionary<string, LocalizationLanguages> dic) => dic.OrderBy(x=>x.Key).ToDictionary(i=>i.Key, i=>i.Value);
    }
}
