/*
 * Edits the receiver's blacklist of comments through the shared CommentList editor. Blacklist
 * hands the base control a BlacklistViewModel loaded from BaseReceiverData.BlackList. Save writes
 * the stringified collection back to the receiver data taken from the terminal, and always returns
 * true, so an empty list is accepted.
 */
using System.Collections.Generic;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.ListViewer;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentList.Blacklist
{
    public class Blacklist : CommentList
    {
        /// <summary>
        /// Includes CommentList in the tag sources, so text from the base control is also
        /// searchable for this control.
        /// </summary>
        public new static List<SearchItem> GetTags(RoleType a = default)
        {
            return Helpers.ParseTags(new[]
            {
                System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType,
                typeof(BlacklistViewModel),
                typeof(CommentList)
            });
        }

        public BlacklistViewModel Context => DataContext as BlacklistViewModel;

        public Blacklist(BaseReceiverData data) : base(new BlacklistViewModel(data))
        {
        }

        public override bool Save(ITerminalViewModel terminal)
        {
            // The receiver data is looked up from the terminal when Save runs, not taken from the
            // object passed to the constructor.
            Models.Helpers.GetData<BaseReceiverData>(terminal).BlackList = this.Context.CommentCollection.Stringify();
            return true;
        }
    }

    public class BlacklistViewModel : CommentListViewModel
    {
        public static LocalizationItem LabelText = new LocalizationItem("Blacklist comments", nameof(LabelText));

        public BlacklistViewModel(BaseReceiverData data) : base(LabelText, data.BlackList)
        {
        }
    }
}
