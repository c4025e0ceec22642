/*
 * Finds localization items stored in static fields by reflection. SearchItem looks for one item by
 * Name on a type. Only when that type has no match does it recurse depth-first into public nested
 * types that implement ILocalizationNode, and it returns the first hit. GetItems collects the
 * public static LocalizationItem fields of the given types and of their public nested
 * LocalizationNode subclasses, one level deep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Common.Localization
{
    public class LocalizationNode : ILocalizationNode
    {
        public static object SearchItem(System.Type type, string name)
        {
            // Runtime fields include non-public ones; a field whose value is null is skipped
            // through the null-conditional.
            var field = type.GetRuntimeFields()
                .Where(f => f.IsStatic && f.FieldType.GetInterfaces().Any(i => i == typeof(ILocalizationItem)))
                .FirstOrDefault(f => ((ILocalizationItem)f.GetValue(null))?.Name == name);
            // looking in nested types
            if (field == null)
            {
                var types = type.GetNestedTypes(BindingFlags.Public).Where(n => 
                    n.GetInterfaces().Any(i => i == typeof(ILocalizationNode)));
                foreach (var res in types)
                {
                    var item = SearchItem(res, name);
                    if (item != null) return item;
                }
            }
            // Returns null when neither this type nor any nested node holds a match.
            return (field?.GetValue(null)) as ILocalizationItem;
        }
        public static IEnumerable<LocalizationItem> GetItems(params System.Type[] nodeTypes)
        {
            IEnumerable<LocalizationItem> _GetItems(System.Type type)
            {
                // The type must match exactly, so fields typed as a subclass or as the interface
                // are not collected.
                return type.GetFields(BindingFlags.Static | BindingFlags.Public)
                    .Where(p => p.FieldType == typeof(LocalizationItem))
                    .Select(p => p.GetValue(null) as LocalizationItem);
            }
            var items = new List<LocalizationItem>();
            foreach (System.Type core in nodeTypes)
            {
                items.AddRange(_GetItems(core));
                // looking in nested types
                foreach (System.Type node in core.GetNestedTypes(BindingFlags.Public)
                    .Where(t => t.IsSubclassOf(typeof(LocalizationNode))))
                    items.AddRange(_GetItems(node));
            }
            return items;
        }
    }
}
