/*
 * Holds the two editable texts behind both the Receiver and the Source prefix/suffix controls.
 * Each control seeds it from its own data fields and reads Prefix and Suffix back in its Save.
 */
using Common.Localization;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.PrefixSuffix
{
    /// <summary>
    /// The symbol prefix and suffix of a PrefixSuffix setting.
    /// </summary>
    public class PrefixSuffixViewModel : BaseViewModel, ILocalizationNode
    {
        public static LocalizationItem PrefixText = new("Prefix:", nameof(PrefixText));
        public static LocalizationItem SuffixText = new("Suffix:", nameof(SuffixText));

        private string _prefix;
        private string _suffix;

        /// <summary>
        /// Null is accepted here; the Save methods of both controls turn a null text into an empty
        /// string.
        /// </summary>
        public PrefixSuffixViewModel(string prefix, string suffix)
        {
            Prefix = prefix;
            Suffix = suffix;
        }

        public string Prefix
        {
            get => _prefix;
            set => Set(ref _prefix, value);
        }

        public string Suffix
        {
            get => _suffix;
            set => Set(ref _suffix, value);
        }
    }
}
