using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelroTor.Lib.UI.Controls.Image
{
    /// <summary>
    /// An icon drawn in Foreground: the Geometry resource whose key is the icon's Type (see
    /// Icons/*.xaml).
    /// </summary>
    public partial class Image : UserControl
    {
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(nameof(Type), typeof(Type), typeof(Image));

        public Type Type
        {
            get => (Type)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// The icon is looked up once the control sits in the tree that holds the icon resources.
        /// </summary>
        public Image()
        {
            InitializeComponent();
            Loaded += (s, e) => Icon.Data = Type == null ? null : TryFindResource(Type) as Geometry;
        }
    }
}
