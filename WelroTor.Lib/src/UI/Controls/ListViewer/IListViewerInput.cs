/*
 * An input attaches itself to a ListViewerViewModel through Connect.
 */
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;

namespace WelroTor.Lib.UI.Controls.ListViewer
{
    public interface IListViewerInput
    {
        void Connect(ListViewerViewModel listViewerContext);
    }
}
