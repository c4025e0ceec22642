/*
 * Extends the single-text-box button view model with a second box's text, placeholder, read-only
 * flag and validity, each kept in its own field and updated through the base Set helper. The
 * button command, its caption and the Enter forwarding are inherited, so both boxes share one
 * button command.
 */
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton;

namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton.Two
{
    public class TextBoxTwoWithButtonViewModel : TextBoxWithButtonViewModel
    {
        #region Fields

        private string _textTwo;
        private string _placeholderTwo;
        private bool _isReadOnlyTwo;
        /// <summary>
        /// Starts false, matching IsValid in the base class.
        /// </summary>
        private bool _isValidTwo;

        #endregion

        /// <summary>
        /// Содержимое TextBox2
        /// </summary>
        public string TextTwo
        {
            get => _textTwo;
            set => Set(ref _textTwo, value);
        }

        /// <summary>
        /// Текст-заполнитель TextBox2
        /// </summary>
        public string PlaceholderTwo
        {
            get => _placeholderTwo;
            set => Set(ref _placeholderTwo, value);
        }
    
        /// <summary>
        /// TextBox2.IsReadOnly
        /// </summary>
        public bool IsReadOnlyTwo
        {
            get => _isReadOnlyTwo;
            set => Set(ref _isReadOnlyTwo, value);
        }

        /// <summary>
        /// Для валидации значения поля TextBox2
        /// </summary>
        public bool IsValidTwo
        {
            get => _isValidTwo;
            set => Set(ref _isValidTwo, value);
        }
    }
}
