/*
 * View model for a text-box field that holds the text, read-only flag, placeholder and validity,
 * plus optional commands for text changes and key presses. Every constructor chains to the one
 * taking text, so Text is set before any handler is attached. Assigning TextChangedHandler
 * immediately executes the new command with this instance.
 */
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField;
using System;

namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField.Context
{
    public class TextBoxContext : BaseViewModel
    {
        #region Fields

        private RelayCommand<TextBoxContext> _textChangedHandler;

        private string _text;

        private bool _isReadOnly;

        private string _placeholder;

        #endregion

        #region Properties

        /// <summary>
        /// Обработчик события нажатия клавиш на TextBox
        /// </summary>
        public RelayCommand<System.Windows.Input.KeyEventArgs> KeyDownHandler { get; set; }
        

        /// <summary>
        /// Обработчик-событие TextChanged события TextBox
        /// </summary>
        public RelayCommand<TextBoxContext> TextChangedHandler
        {
            get => _textChangedHandler;
            // Execute runs on every assignment, including the ones inside the constructors, so the
            // handler sees this context as soon as it is attached; a null value is stored and not
            // executed.
            set
            {
                _textChangedHandler = value;
                _textChangedHandler?.Execute(this);
            }
        }

        /// <summary>
        /// Starts true, so a new field counts as valid until something clears it.
        /// </summary>
        private bool _isValid = true;

        #endregion

        public TextBoxContext(string text = null)
        {
            // Null text becomes String.Empty, so Text is not null right after construction.
            Text = text ?? String.Empty;            
        }

        public TextBoxContext(RelayCommand<TextBoxContext> textChangedHandler, string text = null)
            : this(text)
        {         
            TextChangedHandler = textChangedHandler;            
        }

        public TextBoxContext(RelayCommand<System.Windows.Input.KeyEventArgs> keyDownHandler, string text = null)
            : this(text)
        {        
            KeyDownHandler = keyDownHandler;           
        }

        public TextBoxContext(RelayCommand<TextBoxContext> textChangedHandler, RelayCommand<System.Windows.Input.KeyEventArgs> keyDownHandler, string text = null)
            : this(text)
        {        
            // TextChangedHandler is assigned first, so when it executes here, KeyDownHandler is
            // still null.
            TextChangedHandler = textChangedHandler;            
            KeyDownHandler = keyDownHandler;            
        }

        #region Properties

        /// <summary>
        /// Для валидации строки в TextBox
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            set => Set(ref _isValid, value);
        }

        /// <summary>
        /// TextBox.Text
        /// </summary>
        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        /// <summary>
        /// TextBox.IsReadOnly
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => Set(ref _isReadOnly, value);
        }

        /// <summary>
        /// Заполнитель для TextBox
        /// </summary>
        public string Placeholder
        {
            get => _placeholder;
            set => Set(ref _placeholder, value);
        }

        #endregion
    }
}
