/*
 * A modal confirmation dialog that lists the non-empty info lines and reports which of three
 * answers the user picked.
 */
using System.Collections.ObjectModel;
using System.Linq;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;
using Common.Localization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace WelroTor.Lib.UI.Controls.ConfirmationBox
{
    public partial class ConfirmationBox : UserControl, IModalControl
    {
        /// <summary>
        /// Yes gives a true dialog result; No and Cancel both give false.
        /// </summary>
        public enum AnswerType 
        {
            Cancel,
            Yes,
            No
        }
        
        public static LocalizationItem Title = new("Confirm", nameof(Title));
        public static LocalizationItem ButtonYes = new("Yes", nameof(ButtonYes));
        public static LocalizationItem ButtonNo = new("No", nameof(ButtonNo));
        
        private RelayCommand<ModalWindow, AnswerType> _userAnswerCommand;
        
        public RelayCommand<ModalWindow, AnswerType> UserAnswerCommand =>
            _userAnswerCommand ??= new RelayCommand<ModalWindow, AnswerType>((window, answer) =>
            {
                // DialogResult alone cannot tell No from Cancel, so a window of the
                // result-carrying type also gets the exact answer.
                window.DialogResult = answer == AnswerType.Yes;

                if (window is ModalWindowResult<AnswerType> custom) custom.Result = answer;

                window.Close();
            });
        
        public ObservableCollection<string> InfoItems { get; set; }

        public ConfirmationBox(params string[] info)
        {
            InitializeComponent();
            // Null or empty info strings are dropped, so a blank line never shows.
            InfoItems = new ObservableCollection<string>(info.Where(i => !string.IsNullOrEmpty(i)));
        }
        
        public void Preset(ModalWindow modal, UserControl control)
        {
            // Once the control has loaded, the window sizes itself to fit the content.
            control.Loaded += (s,e) => modal.SizeToContent = SizeToContent.WidthAndHeight;
            // A title already set by the caller is kept; the default is used only when none is
            // set.
            if (string.IsNullOrEmpty(modal.Title)) modal.Title = Title;
            modal.Context.BorderColorProperty.Color = Colors.Transparent;
        }
    }
}
