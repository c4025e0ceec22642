/*
 * Abstract base for the comment list settings. The control only assigns a CommentListViewModel
 * supplied by the subclass as its DataContext, and each subclass implements Save. The view model
 * loads a stored comment string into CommentCollection and offers a single button that adds the
 * typed comment and then opens a modal editor. When the modal is confirmed, it refills the
 * collection and the summary placeholder. Subclasses change behaviour through InitCollection and
 * through ListViewerPreset, which can add extra controls to the editor before it is shown.
 */
using System.Linq;
using System.Windows;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.InfoField;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentList
{
    public abstract partial class CommentList : ISettingControl
    {
        public CommentListViewModel Context => DataContext as CommentListViewModel;


        /// <summary>
        /// Protected, so only subclasses create it, each passing its own view model.
        /// </summary>
        protected CommentList(CommentListViewModel context)
        {
            InitializeComponent();
            DataContext = context;
        }

        public abstract bool Save(ITerminalViewModel terminal);
    }

    public abstract class CommentListViewModel : BaseViewModel, ILocalizationNode
    {
        public class Button : LocalizationNode
        {
            public static LocalizationItem AddAccount = new("Add", nameof(AddAccount));
            public static LocalizationItem OpenList = new("Open", nameof(OpenList));
        }

        public static LocalizationItem Info =
            new LocalizationItem("The character “*” replaces any number of characters after, the character “?” replaces one character", nameof(Info));
        public static LocalizationItem ListPlaceholder = new("Comment", nameof(ListPlaceholder));

        private RelayCommand _buttonCommand;

        public RelayCommand ButtonCommand
        {
            get
            {
                // The command is created lazily and cached. Non-empty TextProperty is added to
                // CommentCollection and cleared before the modal opens, so the new comment already
                // appears in the editor. Whitespace-only text counts as non-empty.
                return this._buttonCommand ?? (this._buttonCommand = new RelayCommand(_ =>
                {
                    if (!string.IsNullOrEmpty(this.TextProperty))
                    {
                        this.CommentCollection.Add(new ListViewerItem(this.TextProperty));
                        // Clearing the text resets the button label to OpenList through the
                        // TextProperty setter.
                        this.TextProperty = string.Empty;
                    }

                    this.OpenModal();
                }));
            }
        }

        public ListViewerItemList<ListViewerItem> CommentCollection { get; set; }

        /// <summary>
        /// ButtonTextProperty starts as OpenList because TextProperty is empty. When data is null,
        /// CommentCollection and Placeholder are left unset.
        /// </summary>
        protected CommentListViewModel(LocalizationItem label, string data = null)
        {
            this.Label = label;
            this.ButtonTextProperty = Button.OpenList;
            if (data != null)
            {
                // InitCollection is virtual and is called from this constructor. An override
                // therefore runs before the subclass constructor body and cannot rely on state set
                // there.
                InitCollection(data);
                this.Placeholder = this.CommentCollection.Join();
            }
        }

        protected virtual void InitCollection(string data)
        {
            this.CommentCollection = new ListViewerItemList<ListViewerItem>(data);
        }

        /// <summary>
        /// Passes every entered value to the item, unlike the account factory, which keeps only the
        /// first.
        /// </summary>
        private ListViewerItem CreateComment(string[] values)
        {
            return new ListViewerItem(values);
        }

        private void OpenModal()
        {
            // The editor receives CommentCollection itself, and its single placeholder asks for a
            // comment.
            var viewModel = new ListViewerViewModel(this.CreateComment, this.CommentCollection, 1)
            {
                ButtonText = Button.AddAccount,
                Placeholders = new string[]{ ListPlaceholder }
            };
            var list = new ListViewer.ListViewer(viewModel,
                new Fields.TextBoxField.TextBoxFieldWithButton.TextBoxWithButton
                {
                    Margin = new Thickness(0, 10, 0, 10),
                }
            );
            list.AddControl(new InfoField.InfoField
            {
                Margin = new Thickness(0, 0, 0, 10),
                InfoText = Info
            });
            // Subclass hook that runs after the info field is added, so any extra controls come
            // after it in the editor.
            ListViewerPreset(list);
            // The dialog title is this view model's Label. The collection and placeholder are
            // updated only when the dialog returns true.
            if (ModalWindow.ShowDialog(list, this.Label))
            {
                this.CommentCollection.Refill(list.Context.Collection);
                this.Placeholder = this.CommentCollection.Join();
            }
        }

        protected virtual void ListViewerPreset(ListViewer.ListViewer list)
        {
        }

        //===========================
        //      Properties
        //===========================

        private string _textProperty;
        private string _buttonTextProperty;
        private LocalizationItem _label;
        private string _placeholder;

        public string TextProperty
        {
            get => this._textProperty;
            set
            {
                this.Set(ref this._textProperty, value);
                // Empty text shows OpenList and any text shows AddAccount, matching which branch
                // ButtonCommand will take.
                this.ButtonTextProperty = string.IsNullOrEmpty(this.TextProperty) ? Button.OpenList : Button.AddAccount;
            }
        }

        public string ButtonTextProperty
        {
            get => this._buttonTextProperty;
            set => this.Set(ref this._buttonTextProperty, value);
        }

        public LocalizationItem Label
        {
            get => this._label;
            set => this.Set(ref this._label, value);
        }

        public string Placeholder
        {
            get => this._placeholder;
            set => this.Set(ref this._placeholder, value);
        }
    }

}
