/*
 * Edits the comment text shown in the chart of every receiver of this source. Save returns false
 * and writes nothing when the text contains any character in Const.INVALID_TASK_CHARS. Otherwise
 * it writes the text to the expert data, with empty or whitespace-only text stored as an empty
 * string.
 */
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Windows;
using Common.Constants;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.LabelMessage
{
    public partial class LabelMessage : UserControl, ILocalizationNode, ISettingControl
    {
        #region Labels
        public static LocalizationItem Label = new LocalizationItem(@"Expert label message for receiver:", nameof(Label));
        public static LocalizationItem HelpQuestion = new LocalizationItem(@"Enter the message that will be displayed in the chart comments on all receivers of this source.", nameof(HelpQuestion));
        #endregion

        public static List<SearchItem> GetTags(RoleType a = RoleType.Receiver) {
            return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);
        }

        public LabelMessageViewModel Context => DataContext as LabelMessageViewModel;

        public LabelMessage(string stringValue)
        {
            InitializeComponent();

            DataContext = new LabelMessageViewModel(stringValue);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            // The character check is skipped for blank text, so blank text always saves as empty.
            if (!string.IsNullOrWhiteSpace(Context.Text) && Const.INVALID_TASK_CHARS.Any(c => Context.Text.Contains(c)))
            {
                return false;
            }
            terminal.ExpertData.SetCommentToReceiverInfo(!string.IsNullOrWhiteSpace(Context.Text) ? Context.Text : string.Empty);

            return true;
        }
    }
}
