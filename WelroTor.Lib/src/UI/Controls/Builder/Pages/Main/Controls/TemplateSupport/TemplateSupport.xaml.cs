using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Builder.Pages.Main.Controls.TemplateSupport
{
    /// <summary>
    /// The copying-settings radios; DataContext is a TemplateSupportService.
    /// </summary>
    public partial class TemplateSupport : UserControl
    {
        public TemplateSupport() => InitializeComponent();
    }
}
