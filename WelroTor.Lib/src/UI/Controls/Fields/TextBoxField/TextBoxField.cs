/*
 * Wraps a TextBoxControl view as a form field and exposes its text, placeholder, read-only flag
 * and two command slots as dependency properties, so they can be bound or styled. Both
 * constructors pass the view to the base InitControl with the default context attached. Only the
 * view instance differs between them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelroTor.Lib.UI.Commands.Base;

namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField
{
    public class TextBoxField : BaseFormField
    {
        /// <summary>
        /// Registered with plain PropertyMetadata, so a binding to Text is one-way unless the
        /// binding asks for TwoWay. The default is an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextBoxField), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(nameof(Placeholder), typeof(string), typeof(TextBoxField), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(TextBoxField), new PropertyMetadata(false));
        /// <summary>
        /// Both handler properties default to null. Each is typed by the event args it carries: a
        /// RelayCommand of TextChangedEventArgs or of KeyEventArgs.
        /// </summary>
        public static readonly DependencyProperty TextChangedHandlerProperty = DependencyProperty.Register(nameof(TextChangedHandler), typeof(RelayCommand<TextChangedEventArgs>), typeof(TextBoxField), new PropertyMetadata(null));
        public static readonly DependencyProperty KeyDownHandlerProperty = DependencyProperty.Register(nameof(KeyDownHandler), typeof(RelayCommand<KeyEventArgs>), typeof(TextBoxField), new PropertyMetadata(null));

        public TextBoxField()
        {
            InitControl(new TextBoxControl(), isAttachDefaultContext: true);
        }
        
        public TextBoxField(UserControl? control)
        {
            // A null control falls back to a new TextBoxControl, so passing null behaves like the
            // parameterless constructor.
            InitControl(control ?? new TextBoxControl(), isAttachDefaultContext: true);
        }
        
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public RelayCommand<TextChangedEventArgs> TextChangedHandler
        {
            get => (RelayCommand<TextChangedEventArgs>)GetValue(TextChangedHandlerProperty);
            set => SetValue(TextChangedHandlerProperty, value);
        }

        public RelayCommand<KeyEventArgs> KeyDownHandler
        {
            get => (RelayCommand<KeyEventArgs>)GetValue(KeyDownHandlerProperty);
            set => SetValue(KeyDownHandlerProperty, value);
        }
    }
}
