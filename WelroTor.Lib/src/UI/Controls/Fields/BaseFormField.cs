/*
 * Supplies the shared WPF base for form fields: dependency properties for a label, a help-question
 * button (visibility and localized text) and an info text, which the shared XAML binds to through
 * a DataContext set to the control itself. Subclasses build their own editor control and call
 * InitControl to place it in the FieldPlace panel, optionally bound to this same context.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Localization;

namespace WelroTor.Lib.UI.Controls.Fields
{
    public abstract partial class BaseFormField
    {
        /// <summary>
        /// The "Label" default is what shows when a subclass or consumer never sets the label.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof (string), typeof (BaseFormField), new PropertyMetadata("Label"));

        public static readonly DependencyProperty QuestionButtonVisibilityProperty =
            DependencyProperty.Register("QuestionButtonVisibility", typeof (Visibility), typeof (BaseFormField), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty QuestionButtonTextProperty = DependencyProperty.Register("QuestionButtonText", typeof(LocalizationItem), typeof(BaseFormField));

        public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register("InfoText", typeof(string), typeof(BaseFormField));

        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public Visibility QuestionButtonVisibility
        {
            get { return (Visibility)GetValue(QuestionButtonVisibilityProperty); }
            set { SetValue(QuestionButtonVisibilityProperty, value); }
        }

        public LocalizationItem QuestionButtonText
        {
            get { return (LocalizationItem)GetValue(QuestionButtonTextProperty); }
            set { SetValue(QuestionButtonTextProperty, value); }
        }

        public string InfoText
        {
            get { return (string) GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }
        /// <summary>
        /// InitializeComponent must run first so FieldPlace and the bindings exist before
        /// subclasses call InitControl.
        /// </summary>
        protected BaseFormField()
        {
            InitializeComponent();
            DataContext = this;
            Visibility = Visibility.Visible;
            // This overrides the Collapsed metadata default with Hidden, so the button stays
            // invisible but still reserves its layout space.
            QuestionButtonVisibility = Visibility.Hidden;
        }

        protected void InitControl(UserControl control, bool isAttachDefaultContext = true)
        {
            // Pass false to keep a DataContext already assigned to the control, such as its own
            // view model.
            if (isAttachDefaultContext)
                control.DataContext = this;
            FieldPlace.Children.Add(control);
        }
    }
}
