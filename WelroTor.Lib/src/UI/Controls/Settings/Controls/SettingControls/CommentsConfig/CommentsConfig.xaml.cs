/*
 * Lets the user pick how each copied order's comment is set on the Receiver, from five modes. The
 * constructor wraps the receiver data in a view model that picks the starting mode from the stored
 * comment flags and keeps the radio choice and custom text. Save later reads that view model
 * through DataContext and writes the choice into the data it gets from the terminal. It clears
 * every comment option first, then sets the one for the chosen mode. Save only works after the
 * constructor has set the view model as DataContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Common.Constants;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.Context;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentsConfig
{
    /// <summary>
    /// Логика взаимодействия для CommentsConfig.xaml
    /// </summary>
    public partial class CommentsConfig : UserControl, ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Configuration:");

        /// <summary>
        /// The five labels describe, in order, the order number, the original comment, a fixed
        /// text, an empty comment and the magic number, matching the five CommentsConfigTypes
        /// values handled below.
        /// </summary>
        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Button_0 = new LocalizationItem("Put the original order number from Source into a comment on Receiver");
            public static LocalizationItem Button_1 = new LocalizationItem("Put an original comment from Source into a comment on Receiver");
            public static LocalizationItem Button_2 = new LocalizationItem("Set this comment for every copied order on Receiver");
            public static LocalizationItem Button_3 = new LocalizationItem("Set an empty comment for each copied order on Receiver");
            public static LocalizationItem Button_4 = new LocalizationItem("Copy the order magic number of the Source account as a comment on the Receiver account");
        }

        /// <summary>
        /// Help texts exist only for the first three modes: number, original comment and fixed
        /// text.
        /// </summary>
        public class HelpInfo : LocalizationNode
        {
            public static LocalizationItem Info_0 = new LocalizationItem(
                "It is a default setting that copies the Source trade number into the Comment field.\n\n" +
                      "The index number of the trades from the Source and Receiver accounts will differ.\n\n" +
                      "This feature allows you to determine the original order number.");

            public static LocalizationItem Info_1 = new LocalizationItem(
                "This setting helps to find the required trade according to the special label assigned to it.\n\n" +
                      "It should be entered into the Comment form while opening a new trade in your terminal.\n\n" +
                      "WelroTor will duplicate the original comment into the Comment field.");

            public static LocalizationItem Info_2 = new LocalizationItem(
                "This setting allows making a note to the order directly from the WelroTor menu.\n\n" +
                      "You can set the general comment to every order.\n" +
                      "This will help you understand which order was copied by our software.");
        }

        public static List<SearchItem> GetTags(RoleType type = RoleType.None) => Helpers.ParseTags(typeof(CommentsConfig));

        /// <summary>
        /// Save dereferences this without a check, so it relies on DataContext still being the view
        /// model assigned in the constructor.
        /// </summary>
        public CommentsConfigViewModel Context => DataContext as CommentsConfigViewModel;

        public CommentsConfig(BaseReceiverData data)
        {
            InitializeComponent();

            // The view model reads the stored flags only once here; later radio or text edits stay
            // in it until Save copies them out.
            DataContext = new CommentsConfigViewModel(data);
        }
        public bool Save(ITerminalViewModel terminal)
        {
            // Save writes to the data looked up from the given terminal, not to the object passed
            // to the constructor.
            var data = Helpers.GetData<BaseReceiverData>(terminal);
            // All comment options are reset first so exactly one mode is left set after the switch
            // below; Number needs no flag and is the state when all stay cleared.
            data.ReplaceCommentWith = string.Empty;
            // This chained assignment sets all three flags to false in one statement.
            data.CopyMagicNumberToComment = data.SetEmptyComment = data.CopyExactCommentsFromMaster = false;

            // Example: with Magic selected, the result is CopyMagicNumberToComment true, the other
            // two flags false and ReplaceCommentWith empty. Number has no case and reaches the
            // return with everything cleared.
            switch (Context.SelectedItemProperty)
            {
                case CommentsConfigTypes.Original : 
                    {
                        data.CopyExactCommentsFromMaster = true;
                        break;
                    }
                case CommentsConfigTypes.Replace:
                    {
                        // Replace is rejected when the text is blank or contains an invalid
                        // character, and Save returns false; the earlier reset has already cleared
                        // every comment flag in data by then.
                        if (!string.IsNullOrWhiteSpace(Context.CustomTextContext.Text) && Context.CustomTextContext.IsValid)
                            data.ReplaceCommentWith = Context.CustomTextContext.Text;
                        else
                            return false;
                        break;
                    }
                case CommentsConfigTypes.Empty:
                    {
                        data.SetEmptyComment = true;
                        break;
                    }
                case CommentsConfigTypes.Magic:
                    {
                        data.CopyMagicNumberToComment = true;
                        break;
                    }
            }

            // Every mode except a rejected Replace ends here, including Number, which matched no
            // case.
            return true;
        }
    }

    

    /// <summary>
    /// Holds the selected comment mode and the custom-text box state that CommentsConfig.Save
    /// reads.
    /// </summary>
    public class CommentsConfigViewModel : BaseViewModel, ILocalizationNode
    {
        //Textboxes
        public static LocalizationItem Placeholder = new LocalizationItem("Comment");

        /// <summary>
        /// Picks the starting radio option from the stored flags in fixed priority order: Original,
        /// Replace, Empty, Magic, then Number as the default when none are set.
        /// </summary>
        public CommentsConfigViewModel(BaseReceiverData data)
        {
            // The same box serves only the Replace mode; its Text and IsValid are what Save
            // checks.
            CustomTextContext = new TextBoxContext { Placeholder = Placeholder};
            // Revalidates on every text change; IsValid is false whenever the text contains any
            // character from Const.INVALID_TASK_CHARS.
            CustomTextContext.TextChangedHandler = new RelayCommand<TextBoxContext>(context => context.IsValid = !Const.INVALID_TASK_CHARS.Any(c => context.Text.Contains(c)));

            // Example: if the stored data has CopyExactCommentsFromMaster true and
            // ReplaceCommentWith "abc", Original wins and the text box stays empty. Replace is
            // chosen for any non-empty text, even whitespace, although Save would refuse to store
            // whitespace-only text.
            if (data.CopyExactCommentsFromMaster)
                SelectedItemProperty = CommentsConfigTypes.Original;
            else if (!string.IsNullOrEmpty(data.ReplaceCommentWith))
            {
                SelectedItemProperty = CommentsConfigTypes.Replace;
                // The stored text is loaded only in the Replace case; in the other modes the box
                // starts empty, so switching to Replace needs new text before Save accepts it.
                CustomTextContext.Text = data.ReplaceCommentWith;
            }
            else if (data.SetEmptyComment)
                SelectedItemProperty = CommentsConfigTypes.Empty;
            else if (data.CopyMagicNumberToComment)
                SelectedItemProperty = CommentsConfigTypes.Magic;
            else
                SelectedItemProperty = CommentsConfigTypes.Number;
        }

        private CommentsConfigTypes _selectedItemProperty;
        private TextBoxContext _customTextContext;

        /// <summary>
        /// This value alone decides which branch Save takes.
        /// </summary>
        public CommentsConfigTypes SelectedItemProperty
        {
            get { return _selectedItemProperty; }
            set { Set(ref _selectedItemProperty, value); }
        }

        public TextBoxContext CustomTextContext
        {
            get { return _customTextContext; }
            set { Set(ref _customTextContext, value); }
        }
    }
}
