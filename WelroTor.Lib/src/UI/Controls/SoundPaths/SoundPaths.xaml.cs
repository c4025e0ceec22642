using System.Windows;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.SoundPaths
{
    /// <summary>
    /// A sound file choice (list, Browse, play); DataContext is a SoundPathsViewModel.
    /// </summary>
    public partial class SoundPaths : UserControl
    {
        /// <summary>
        /// Shows a sound path by its file name (resource "SoundPaths.DefaultItemTemplate").
        /// </summary>
        public static DataTemplate DefaultItemTemplate => (DataTemplate)Application.Current.FindResource("SoundPaths.DefaultItemTemplate");

        public SoundPaths() => InitializeComponent();
    }
}
