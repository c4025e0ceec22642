using Common.Primitives.Enums;
using static Common.Primitives.Enums.Language;

namespace Common.Localization
{
    /// <summary>
    /// Holds one text per language; subclasses hook GetValue and SetValue to add fallback,
    /// persistence and resource updates.
    /// </summary>
    public class LocalizationLanguages
    {
        protected string _englishValue;
        protected string _japaneseValue;
        public virtual string EnglishValue 
        {
            get => GetValue(English);
            set => SetValue(value, English);
        }
        public virtual string JapaneseValue
        {
            get => GetValue(Japanese);
            set => SetValue(value, Japanese);
        }

        protected virtual string GetValue(Language lang)
        {
            string res = default;
            switch (lang)
            {
                case English: res = _englishValue; break;
                case Japanese: res = _japaneseValue; break;
                // Only English and Japanese are readable; None or any other language throws.
                default: System.ThrowHelper.ThrowInvalidOperationException(); break;
            }
            return res;
        }
        /// <summary>
        /// None writes both languages at once, so one value fills every translation.
        /// </summary>
        protected virtual void SetValue(string value, Language lang = None)
        {
            if (lang == English || lang == None)
                _englishValue = value;
            if (lang == Japanese || lang == None)
                _japaneseValue = value;
        }
    }
}
