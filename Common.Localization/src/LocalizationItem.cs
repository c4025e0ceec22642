/*
 * A localized string that mirrors its English and Japanese values into the per-language
 * dictionaries of LocalizationResource, using the item object itself as the key. Its name defaults
 * to the calling member's name through CallerMemberName. Converting it to a string reads the entry
 * for the current language and repopulates both dictionaries if that entry is missing.
 */
using System.Runtime.CompilerServices;
using Common.Primitives.Enums;
using static Common.Primitives.Enums.Language;

namespace Common.Localization
{
    public class LocalizationItem : LocalizationValues, ILocalizationItem
    {
        public string Name { get; }

        public LocalizationItem(string defaultValue, [CallerMemberName] string name = null) : base(defaultValue)
        {
            Name = name;
            // Publishes both values even when no stored translation exists; an unset value falls
            // back to DefaultValue through the getter.
            UpdateResource();
        }

        protected override void SetValue(string value, Language lang = None)
        {
            base.SetValue(value, lang);
            // None writes the same value into both dictionaries, matching how the base class fills
            // both fields.
            if (lang == English || lang == None)
                LocalizationResource.SetResource(this, value, English);
            if (lang == Japanese || lang == None)
                LocalizationResource.SetResource(this, value, Language.Japanese);
        }

        public void UpdateResource()
        {
            LocalizationResource.SetResource(this, EnglishValue, English);
            LocalizationResource.SetResource(this, JapaneseValue, Language.Japanese);
        }
        public override string ToString()
        {
            // A missing key reads as null, which triggers the one-time refill below.
            var res = LocalizationResource.GetResource(this, None);
            if (res != null) return res;
            UpdateResource();
            return LocalizationResource.GetResource(this, None);
        }

        public static implicit operator string(LocalizationItem item) => item.ToString();
    }
}
