/*
 * A modal info dialog listing the non-empty info lines; it resizes to its content, keeps a
 * caller's title or falls back to the default one, and uses a transparent border.
 */
using System.Collections.ObjectModel;
using System.Linq;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;
using Common.Localization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace WelroTor.Lib.UI.Controls.InfoBox
{
    public partial class InfoBox : UserControl, IModalControl
    {
        public static LocalizationItem Title = new("Info", nameof(Title));
        public static LocalizationItem ButtonOk = new("OK", nameof(ButtonOk));
        
        public ObservableCollection<string> InfoItems { get; set; }

        public InfoBox(params string[] info)
        {
            InitializeComponent();
            // Null or empty strings are left out of the displayed lines.
            InfoItems = new ObservableCollection<string>(info.Where(i => !string.IsNullOrEmpty(i)));
        }

        public void Preset(ModalWindow modal, UserControl control)
        {
            control.Loaded += (s,e) => modal.SizeToContent = SizeToContent.WidthAndHeight;
            if (string.IsNullOrEmpty(modal.Title)) modal.Title = Title;
            modal.Context.BorderColorProperty.Color = Colors.Transparent;
        }
    }
}
