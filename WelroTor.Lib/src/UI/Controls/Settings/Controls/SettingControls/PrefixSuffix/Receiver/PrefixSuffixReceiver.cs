/*
 * Edits the prefix and suffix the Receiver adds to symbol names. The constructor seeds a
 * PrefixSuffixViewModel from BaseReceiverData, and Save writes the edited texts back into the
 * receiver data that Helpers.GetData finds for the terminal.
 */
using System.Collections.Generic;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.PrefixSuffix.Receiver
{
    /// <summary>
    /// The prefix and suffix added to the symbol names on the Receiver.
    /// </summary>
    public class PrefixSuffixReceiver : PrefixSuffix
    {
        /// <summary>
        /// Tags are parsed from the shared PrefixSuffix base and its view model, not from this
        /// subclass, so this control and PrefixSuffixSource yield the same search texts.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType a = RoleType.Receiver) => Helpers.ParseTags(typeof(PrefixSuffix), typeof(PrefixSuffixViewModel));

        public PrefixSuffixReceiver(BaseReceiverData data) =>
            DataContext = new PrefixSuffixViewModel(data.AddSymbolPrefix, data.AddSymbolSuffix);

        public override bool Save(ITerminalViewModel terminal)
        {
            var data = Helpers.GetData<BaseReceiverData>(terminal);
            // A field that was never set or was nulled is stored as an empty string, so these data
            // fields never receive null from here.
            data.AddSymbolPrefix = Context.Prefix ?? string.Empty;
            data.AddSymbolSuffix = Context.Suffix ?? string.Empty;
            return true;
        }
    }
}
