using WelroTor.Lib.UI.Commands.Base;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Fields.ComboBoxField
{
    /// <summary>
    /// Контрол ComboBox
    /// (для вложения в BaseFormField)
    /// </summary>
    public class ComboBoxField : BaseFormField
    {
        #region DependencyProperties

        /// <summary>
        /// Интерфейс коллекции объектов ItemsSource
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(ComboBoxField),
            new PropertyMetadata(null));

        /// <summary>
        /// Выбранный объект ComboBox
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem),
            typeof(object),
            typeof(ComboBoxField),
            new PropertyMetadata(null));

        /// <summary>
        /// Установка своего шаблона для объектов ItemsSource
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(ComboBoxField),
            new PropertyMetadata(null));

        /// <summary>
        /// Dependency Property для команды отлавливания DropDownClosed
        /// </summary>
        public static readonly DependencyProperty DropDownClosedEventCommandProperty = DependencyProperty.Register(
            nameof(DropDownClosedEventCommand),
            typeof(RelayCommand),
            typeof(ComboBoxField),
            new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// The second argument to InitControl is passed as true in both constructors.
        /// </summary>
        public ComboBoxField()
        {
            InitControl(new ComboBoxControl(), true);         
        }

        public ComboBoxField(UserControl control)
        {           
            // A null control falls back to the standard ComboBoxControl, so derived fields can
            // supply a variant without having to handle null.
            InitControl(control ?? new ComboBoxControl(), true);          
        }

        /// <summary>
        /// Интерфейс коллекции объектов ItemsSource
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }       
        
        /// <summary>
        /// Выбранный объект ComboBox
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Установка своего шаблона для объектов ItemsSource
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Команда отлавливания DropDownClosed
        /// Команду нужно прокинуть в VM
        /// </summary>
        public RelayCommand DropDownClosedEventCommand
        {
            // The command is bound from the view model. The inner control presumably invokes it
            // when the drop-down closes, which is when selection changes can be processed in one
            // place.
            get => (RelayCommand)GetValue(DropDownClosedEventCommandProperty);
            set => SetValue(DropDownClosedEventCommandProperty, value);
        }
    }
}
