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
            get => GetValue(EN);
            set => SetValue(value, EN);
        }
        public virtual string JapaneseValue
        {
            get => GetValue(JP);
            set => SetValue(value, JP);
        }

        protected virtual string GetValue(Language lang)
        {
            string res = default;
            switch (lang)
            {
                case EN: res = _englishValue; break;
                case JP: res = _japaneseValue; break;
                // Only EN and JP are readable; Default or any other language throws.
                default: System.ThrowHelper.ThrowInvalidOperationException(); break;
            }
            return res;
        }
        /// <summary>
        /// Default writes both languages at once, so one value fills every translation.
        /// </summary>
        protected virtual void SetValue(string value, Language lang = Default)
        {
            if (lang == EN || lang == Default)
                _englishValue = value;
            if (lang == JP || lang == Default)
                _japaneseValue = value;
        }
    }
}
