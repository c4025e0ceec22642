/*
 * Contract for a named text with a default value, two editable language values and a resource
 * refresh.
 */
using Common.Primitives.Enums;

namespace Common.Localization
{
    public interface ILocalizationItem
    {
        string Name { get; }

        string DefaultValue { get; }
        string EnglishValue { get; set; }
        string JapaneseValue { get; set; }

        void UpdateResource();
    }
}
