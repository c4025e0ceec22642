/*
 * Gives each value a required default text and a single static LocalizationJson store.
 * Construction registers the instance with the store. Reads fall back to the default text, and
 * every write notifies the store once per affected language.
 */
using Common.Primitives.Enums;
using System;
using static Common.Primitives.Enums.Language;

namespace Common.Localization
{
    public class LocalizationValues : LocalizationLanguages
    {
        public static LocalizationJson Json { get; protected set; }
        public string DefaultValue { get; protected set; }

        static LocalizationValues() => Json = new LocalizationJson();

        public LocalizationValues(string defaultValue = null)
        {
            // A null default, including the parameter's own default, throws here before the store
            // sees the item.
            DefaultValue = defaultValue ?? throw new NullReferenceException(nameof(defaultValue));
            Json.Init(this);
        }

        protected override string GetValue(Language lang) => base.GetValue(lang) ?? DefaultValue;
        protected override void SetValue(string value, Language lang = None)
        {
            base.SetValue(value, lang);
            if (lang == English || lang == None)
                Json.Edit(this, English);
            if (lang == Japanese || lang == None)
                Json.Edit(this, Language.Japanese);
        }
    }
}
