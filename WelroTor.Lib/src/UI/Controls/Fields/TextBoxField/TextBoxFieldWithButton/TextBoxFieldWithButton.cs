/*
 * Text-box form field with a button that registers the button's command, its caption and a
 * validity flag as dependency properties. It passes a TextBoxWithButton control to the base
 * TextBoxField constructor. The properties only store values through GetValue and SetValue; their
 * values come from whoever sets or binds them.
 */
using WelroTor.Lib.UI.Commands.Base;
using System.Windows;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton
{
    /// <summary>
    /// Поле формы с TextBox и кнопкой
    /// </summary>
    public class TextBoxFieldWithButton : TextBoxField
    {
        #region DependencyProperties

        /// <summary>
        /// Null by default, so the button has no command until one is set.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty = DependencyProperty.Register(
            nameof(ButtonCommand),
            typeof(RelayCommand),
            typeof(TextBoxFieldWithButton),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            nameof(ButtonText),
            typeof(string),
            typeof(TextBoxFieldWithButton),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so the field reads as valid until a setter or binding supplies false.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(
            nameof(IsValid),
            typeof(bool),
            typeof(TextBoxFieldWithButton),
            new PropertyMetadata(true));

        #endregion

        /// <summary>
        /// The empty body leaves setup to the base constructor, which receives the button variant
        /// of the control.
        /// </summary>
        public TextBoxFieldWithButton() : base(new TextBoxWithButton())
        {
        }

        /// <summary>
        /// Команда кнопки         
        /// Команду нужно прокинуть с VM
        /// </summary>
        public RelayCommand ButtonCommand
        {
            get => (RelayCommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        /// <summary>
        /// Текст кнопки 
        /// </summary>
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// Для валидации значения поля TextBox
        /// </summary>
        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }
    }
}
