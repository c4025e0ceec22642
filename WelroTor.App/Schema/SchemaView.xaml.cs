using System.Windows.Controls;
using System.Windows.Threading;
using Common.Dependency.Schema;

namespace WelroTor.App.Schema
{
    /// <summary>
    /// Shows the sources on the left, the receivers on the right and the arrows between them.
    /// </summary>
    public partial class SchemaView : UserControl
    {
        public SchemaView(ISchemaViewModel schema)
        {
            InitializeComponent();
            DataContext = schema;
            schema.ArrowService.InitPanel(SchemaPanel);
            // Arrows follow the terminals once the layout has placed them.
            SchemaPanel.SizeChanged += (s, e) => Dispatcher.BeginInvoke(() => schema.ArrowService.RedrawArrow(true), DispatcherPriority.Background);
        }
    }
}
