/*
 * Source setting that optionally sends one custom comment to all receivers. The view model wraps
 * the stored CustomCommentAllReceiver in a TextBoxContext. Its change handler marks the text
 * invalid whenever it contains any character from Const.INVALID_TASK_CHARS. A checkbox starts
 * checked when the stored text is not blank. Save stores the text only when the box is checked and
 * the text is not blank, stores an empty string otherwise, and fails only when text that would be
 * stored is invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.Context;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Windows.Modal;
using Common.Constants;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentsCfgSrc
{
    public partial class CommentsCfgSrc : ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new("Configuration:", nameof(Label));
        #region Init

        public new static List<SearchItem> GetTags(RoleType a = default)
        {
            return Helpers.ParseTags(new[]
            {
                System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType,
                typeof(CommentsCfgSrcViewModel)
            });
        }

        public CommentsCfgSrcViewModel Context => DataContext as CommentsCfgSrcViewModel;

        public CommentsCfgSrc(BaseSourceData data)
        {
            InitializeComponent();
            DataContext = new CommentsCfgSrcViewModel(data);
        }

        #endregion

        #region Save

        public bool Save(ITerminalViewModel terminal)
        {
            var data = Models.Helpers.GetData<BaseSourceData>(terminal);
            // A checked box with blank text counts as unchecked, so it clears the comment instead
            // of failing. For example, checked plus "  " stores string.Empty and returns true.
            var isChecked = Context.CheckboxContext.IsCheckedProperty
                            && !string.IsNullOrWhiteSpace(Context.CustomTextContext.Text);
            // Validity is enforced only for text that would be stored. Invalid text with the box
            // unchecked is discarded, and Save still succeeds.
            if (isChecked && !Context.CustomTextContext.IsValid)
                return false;
            // Leaving the box unchecked clears any previously stored comment, because it writes an
            // empty string rather than skipping the field.
            data.CustomCommentAllReceiver = isChecked ? Context.CustomTextContext.Text : string.Empty;
            return true;
        }

        #endregion
    }

    public class CommentsCfgSrcViewModel : BaseViewModel, ILocalizationNode
    {
        private TextBoxContext _customTextContext;
        private CheckboxViewModel _checkboxContext;

        public static LocalizationItem CheckboxLabel = new("Send this comment to all Receivers:", nameof(CheckboxLabel));
        public static LocalizationItem Placeholder = new("Comment", nameof(Placeholder));

        public CommentsCfgSrcViewModel(BaseSourceData data)
        {
            CustomTextContext = new TextBoxContext(data.CustomCommentAllReceiver)
            {
                Placeholder = Placeholder
            };
            // Runs on each text change and recomputes validity from scratch, so removing the
            // offending character makes the text valid again.
            CustomTextContext.TextChangedHandler = new RelayCommand<TextBoxContext>(context =>
            {
                context.IsValid = !Const.INVALID_TASK_CHARS.Any(c => context.Text.Contains(c));
            });
            CheckboxContext = new CheckboxViewModel()
            {
                CheckboxTextProperty = CheckboxLabel,
                IsCheckedProperty = !string.IsNullOrWhiteSpace(CustomTextContext.Text),
            };
        }

        public TextBoxContext CustomTextContext
        {
            get => _customTextContext;
            set => Set(ref _customTextContext, value);
        }

        public CheckboxViewModel CheckboxContext
        {
            get => _checkboxContext;
            set => Set(ref _checkboxContext, value);
        }
    }
}
