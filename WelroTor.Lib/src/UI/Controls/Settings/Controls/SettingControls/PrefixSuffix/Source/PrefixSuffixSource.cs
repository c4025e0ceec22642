/*
 * Edits the prefix and suffix removed from the Source's symbol names. The constructor seeds a
 * PrefixSuffixViewModel from BaseSourceData, and Save writes the edited texts back into the source
 * data that Helpers.GetData finds for the terminal.
 */
using System.Collections.Generic;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.PrefixSuffix.Source
{
    /// <summary>
    /// The prefix and suffix removed from the Source's symbol names.
    /// </summary>
    public class PrefixSuffixSource : PrefixSuffix
    {
        /// <summary>
        /// Same tag types as PrefixSuffixReceiver, so both controls match the same search texts;
        /// only the default role differs.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType a = RoleType.Source) => Helpers.ParseTags(typeof(PrefixSuffix), typeof(PrefixSuffixViewModel));

        public PrefixSuffixSource(BaseSourceData data) =>
            DataContext = new PrefixSuffixViewModel(data.RemoveSymbolPrefix, data.RemoveSymbolSuffix);

        public override bool Save(ITerminalViewModel terminal)
        {
            var data = Helpers.GetData<BaseSourceData>(terminal);
            // A null text is saved as an empty string, so RemoveSymbolPrefix and
            // RemoveSymbolSuffix never receive null from this control.
            data.RemoveSymbolPrefix = Context.Prefix ?? string.Empty;
            data.RemoveSymbolSuffix = Context.Suffix ?? string.Empty;
            return true;
        }
    }
}
