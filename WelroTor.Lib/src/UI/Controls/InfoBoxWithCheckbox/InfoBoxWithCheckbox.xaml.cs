/*
 * Shows one or more info strings together with a checkbox inside the shared modal window. The
 * constructor wraps the caller's checkbox view model and the strings in a new view model. Preset
 * then adjusts the hosting window: it sizes the window to the control, keeps any title the caller
 * set, and hides the border colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;

namespace WelroTor.Lib.UI.Controls.InfoBoxWithCheckbox
{
    /// <summary>
    /// Логика взаимодействия для InfoBoxWithCheckbox.xaml
    /// </summary>
    public partial class InfoBoxWithCheckbox : UserControl, IModalControl
    {
        #region Properties

        public InfoBoxWithCheckboxViewModel Context => DataContext as InfoBoxWithCheckboxViewModel;

        #endregion

        #region Localization

        public static LocalizationItem Title = new LocalizationItem(
            "Info",
            "Title"
        );

        public static LocalizationItem ButtonOk = new LocalizationItem(
            "OK",
            "ButtonOk"
        );

        #endregion Localization

        #region constructors

        /// <summary>
        /// The info strings go to the view model as given, so an empty call passes an empty array
        /// rather than null.
        /// </summary>
        public InfoBoxWithCheckbox(CheckboxViewModel cbContext, params string[] info)
        {
            InitializeComponent();

            DataContext = new InfoBoxWithCheckboxViewModel(cbContext, info);
        }

        #endregion constructors

        #region IModalWindow

        public void Preset(ModalWindow modal, UserControl control)
        {
            // Sizing waits for Loaded so that the window fits the control's measured layout rather
            // than its size before it appears.
            control.Loaded += (s, e) => { modal.SizeToContent = SizeToContent.WidthAndHeight; };

            // A title set by the caller beforehand wins; only a null or empty title falls back to
            // the localized Title.
            if (string.IsNullOrEmpty(modal.Title)) modal.Title = Title;
            modal.Context.BorderColorProperty.Color = Colors.Transparent;
        }

        #endregion
    }
}
