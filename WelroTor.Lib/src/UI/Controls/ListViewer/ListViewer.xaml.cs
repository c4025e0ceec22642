/*
 * Builds the list editor control. The view model becomes the DataContext, and an item style
 * dictionary picked by the view model is merged in. An optional input control is connected and
 * placed, and a header row is added when the view model already holds header contexts. The
 * constructor reads HeaderContexts only once, so they must be set on the view model before the
 * control is created; setting them later adds no header row.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;

namespace WelroTor.Lib.UI.Controls.ListViewer
{
    /// <summary>
    /// Interaction logic for ListViewer.xaml
    /// </summary>
    public partial class ListViewer : UserControl, ILocalizationNode, IModalControl
    {
        public ListViewerViewModel Context => DataContext as ListViewerViewModel;

        public ListViewer(ListViewerViewModel context, UserControl input = null)
        {
            InitializeComponent();
            DataContext = context;

            // Must follow the DataContext assignment, because the dictionary path is built from
            // Context.ItemStyleVer.
            AttachStyle();

            if (input != null)
            {
                AddControl(input);
            }

            if (Context.HeaderContexts != null)
            {
                Header.Children.Add(new ListViewerHeaders(Context.HeaderContexts));
            }
        }

        private void AttachStyle()
        {
            // An empty ItemStyleVer loads Styles/ListViewerItemStyle.xaml; a value V loads
            // ListViewerVItemStyle.xaml instead.
            var resourcePath = new Uri($"pack://application:,,,/WelroTor.Lib;component/UI/Controls/ListViewer/Styles/ListViewer" + Context.ItemStyleVer + "ItemStyle.xaml");
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = resourcePath });
        }

        public void SetHeaderMargin(Thickness thickness)
        {
            // Only the first child of Header is touched, and it is cast to ListViewerHeaders, the
            // type the constructor puts there.
            if (Context.HeaderContexts != null && Header.Children.Count > 0)
            {
                ((ListViewerHeaders)Header.Children[0]).Margin = thickness;
            }
        }

        public virtual void AddControl(UserControl control)
        {
            // Inputs that implement IListViewerInput are linked to the view model before they are
            // shown; other controls are only added.
            if (control is IListViewerInput input)
            {
                input.Connect(Context);
            }

            Inputs.Children.Add(control);
        }

        public static LocalizationItem
            Cancel = new LocalizationItem("Cancel", nameof(Cancel)),
            Apply = new LocalizationItem("Apply", nameof(Apply));

        public void Preset(ModalWindow modal, UserControl a)
        {
            SettingsPreset.SetStyle(modal);
        }
    }
}
