/*
 * Builds the builder's connections page. The constructor loads the markup and gives it a new
 * BuilderPageConnectionsViewModel, which Context reads back; Context is null once DataContext
 * holds another type.
 */
using System.Windows.Controls;
using Common.Localization;

namespace WelroTor.Lib.UI.Controls.Builder.Pages.Connections
{
    /// <summary>
    /// The builder's connections page.
    /// </summary>
    public partial class BuilderPageConnections : UserControl, ILocalizationNode
    {
        public static LocalizationItem ConnectAll = new("Connect all", nameof(ConnectAll));
        public static LocalizationItem DisconnectAll = new("Disconnect all", nameof(DisconnectAll));

        public BuilderPageConnectionsViewModel Context => DataContext as BuilderPageConnectionsViewModel;

        public BuilderPageConnections()
        {
            InitializeComponent();
            DataContext = new BuilderPageConnectionsViewModel();
        }
    }
}
