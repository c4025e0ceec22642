/*
 * Hosts the search box shown above the log list. Its view model receives the same LogsViewModel
 * the list displays, so text typed here replaces that list's collection with the matching rows.
 */
using System.Windows.Controls;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Models;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Controls.LogItemSearch
{
    /// <summary>
    /// Interaction logic for LogItemSearch.xaml
    /// </summary>
    public partial class LogItemSearch : UserControl
    {
        public LogItemSearchViewModel Context => DataContext as LogItemSearchViewModel;
        public LogItemSearch(LogsViewModel listViewerContext)
        {
            InitializeComponent();
            DataContext = new LogItemSearchViewModel(listViewerContext);
        }
    }
}
