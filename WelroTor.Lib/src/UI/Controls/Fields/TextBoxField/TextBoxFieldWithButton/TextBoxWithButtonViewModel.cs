/*
 * View model behind a text box with a button, holding text, placeholder, read-only and validity
 * state plus the button's command and caption. TextBoxEnterCommand forwards to whatever
 * ButtonCommand holds when it executes, so the text box and the button trigger the same action.
 */
using WelroTor.Lib.UI.Commands;
using WelroTor.Lib.UI.Commands.Base;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton
{
    public class TextBoxWithButtonViewModel : BaseViewModel
    {
        #region Fields

        private RelayCommand _buttonCommand;
        /// <summary>
        /// Built on first read of TextBoxEnterCommand and reused afterwards, so every reader gets
        /// the same instance.
        /// </summary>
        private RelayCommand _textBoxEnterCommand;
        private string _text;
        private string _placeholder;
        private bool _isReadOnly;
        private string _buttonText;
        /// <summary>
        /// Defaults to false here, whereas TextBoxContext and TextBoxFieldWithButton start valid.
        /// </summary>
        private bool _isValid;

        #endregion

        /// <summary>
        /// Команда кнопки
        /// </summary>        
        public RelayCommand ButtonCommand
        {
            get => _buttonCommand;
            // Replacing ButtonCommand also changes what TextBoxEnterCommand does, since the
            // forwarder reads this property on each execution rather than capturing the command.
            set => Set(ref _buttonCommand, value);
        }

        /// <summary>
        /// Команда Enter в TextBox
        /// </summary>
        public RelayCommand TextBoxEnterCommand => 
            _textBoxEnterCommand ?? (_textBoxEnterCommand = new RelayCommand(_ => ButtonCommand.Execute(null), null));
        

        /// <summary>
        /// Содержимое TextBox1
        /// </summary>
        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        /// <summary>
        /// Текст-заполнитель TextBox1
        /// </summary>
        public string Placeholder
        {
            get => _placeholder;
            set => Set(ref _placeholder, value);
        }

        /// <summary>
        /// TextBox1.IsReadOnly
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => Set(ref _isReadOnly, value);            
        }

        /// <summary>
        /// Текст кнопки
        /// </summary>
        public string ButtonText
        {
            get => _buttonText;
            set => Set(ref _buttonText, value);
        }

        /// <summary>
        /// Для валидации значения поля TextBox
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            set => Set(ref _isValid, value);
        }

    }
}
