/*
 * A small text field whose InfoText and InfoBrush are WPF dependency properties. The constructor
 * sets the control as its own DataContext, so its XAML binds straight to those two properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelroTor.Lib.UI.Controls.InfoField
{
    public partial class InfoField
    {
        public static readonly DependencyProperty InfoTextProperty =
            DependencyProperty.Register(
                nameof(InfoText),
                typeof(string),
                typeof(InfoField),
                new PropertyMetadata(null));

        public string InfoText
        {
            get => (string) GetValue(InfoTextProperty);
            set => SetValue(InfoTextProperty, value);
        }
        
        /// <summary>
        /// The default is an opaque grey brush with equal R, G and B of 117. Because it sits in the
        /// property metadata, that single instance is shared by every InfoField that does not set
        /// its own brush.
        /// </summary>
        public static readonly DependencyProperty InfoBrushProperty =
            DependencyProperty.Register(
                nameof(InfoBrush),
                typeof(SolidColorBrush),
                typeof(InfoField),
                new PropertyMetadata(new SolidColorBrush(new Color
                {
                    A = 255,
                    G = 117, R = 117, B = 117
                })));

        public SolidColorBrush InfoBrush
        {
            get => (SolidColorBrush) GetValue(InfoBrushProperty);
            set => SetValue(InfoBrushProperty, value);
        }

        public InfoField()
        {
            InitializeComponent();
            // With DataContext set to itself, the control no longer inherits its parent's
            // DataContext. Outside bindings must target the properties explicitly.
            DataContext = this;
        }
    }
}
