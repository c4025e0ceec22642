/*
 * Edits the receiver's whitelist of comments through the shared CommentList editor and adds one
 * checkbox for the DoNotCopyEmptyComment flag. WhitelistViewModel loads the list and the flag from
 * BaseReceiverData. ListViewerPreset places the checkbox inside the modal editor. Save writes both
 * values back and always returns true.
 */
using System.Collections.Generic;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentList.Whitelist
{
    public class Whitelist : CommentList
    {
        public new static List<SearchItem> GetTags(RoleType a = default)
        {
            return Helpers.ParseTags(new[]
            {
                System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType,
                typeof(WhitelistViewModel),
                typeof(CommentList)
            });
        }

        public WhitelistViewModel Context => DataContext as WhitelistViewModel;

        public Whitelist(BaseReceiverData data) : base(new WhitelistViewModel(data))
        {
        }
        public override bool Save(ITerminalViewModel terminal)
        {
            // The receiver data is fetched once, and both the list and the checkbox flag are
            // written to that same object.
            var data = Models.Helpers.GetData<BaseReceiverData>(terminal);
            data.WhiteList = Context.CommentCollection.Stringify();
            data.DoNotCopyEmptyComment = Context.IsCheckedProperty;
            return true;
        }
    }

    public class WhitelistViewModel : CommentListViewModel
    {
        public static LocalizationItem LabelText = new LocalizationItem("Whitelist comments", nameof(LabelText));
        public static LocalizationItem CheckboxText = new LocalizationItem("DO NOT copy orders with empty comments", nameof(CheckboxText));

        /// <summary>
        /// The base constructor runs first and builds CommentCollection from data.WhiteList; the
        /// checkbox text and state are set afterwards here.
        /// </summary>
        public WhitelistViewModel(BaseReceiverData data) : base(LabelText, data.WhiteList)
        {
            CheckboxTextProperty = CheckboxText;
            IsCheckedProperty = data.DoNotCopyEmptyComment;
        }

        /// <summary>
        /// Called by the base OpenModal after the info field has been added and before the dialog
        /// is shown. The checkbox uses this view model as its DataContext, so it edits the same
        /// IsCheckedProperty that Save reads.
        /// </summary>
        protected override void ListViewerPreset(ListViewer.ListViewer list)
        {
            list.AddControl(new Checkbox.Checkbox
            {
                DataContext = this,
                Margin = new System.Windows.Thickness(0, 0, 0, 18)
            });
        }

        private bool _isCheckedProperty;

        public bool IsCheckedProperty
        {
            get => this._isCheckedProperty;
            set => Set(ref this._isCheckedProperty, value);
        }

        private string _checkboxTextProperty;

        public string CheckboxTextProperty
        {
            get => this._checkboxTextProperty;
            set => Set(ref this._checkboxTextProperty, value);
        }
    }
}
