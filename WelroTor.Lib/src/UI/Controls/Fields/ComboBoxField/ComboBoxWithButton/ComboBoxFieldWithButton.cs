/*
 * Combo-box form field that adds a button, exposing the button's command and caption as dependency
 * properties that can be set or bound. The constructor hands a ComboBoxWithButton control to the
 * base ComboBoxField constructor, which passes it to InitControl in place of the plain
 * ComboBoxControl.
 */
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Fields.ComboBoxField;
using System.Windows;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Fields.ComboBoxField.ComboBoxWithButton
{
    public class ComboBoxFieldWithButton : ComboBoxField
    {
        #region DependencyProperties

        /// <summary>
        /// Defaults to null, so the button has no command until one is set or bound.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty = DependencyProperty.Register(
            nameof(ButtonCommand),
            typeof(RelayCommand),
            typeof(ComboBoxFieldWithButton),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            nameof(ButtonText),
            typeof(string),
            typeof(ComboBoxFieldWithButton),
            new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Because the control passed in is never null, the base constructor's fallback to a new
        /// ComboBoxControl is not taken.
        /// </summary>
        public ComboBoxFieldWithButton() : base(new ComboBoxWithButton())
        {          
        }
        
        /// <summary>
        /// Команда кнопки         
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
    }
}
