/*
 * View-model contract for a list viewer: a settable observable item collection, a handler that
 * turns a string array into an item, remove and edit commands (the edit command also receives the
 * viewer), and AddItem.
 */
using WelroTor.Lib.UI.Commands.Base;
using System;
using System.Collections.ObjectModel;

namespace WelroTor.Lib.UI.Controls.ListViewer.ViewModels
{
    /// <summary>
    /// ViewModel для ListViewer
    /// </summary>
    public interface IListViewerViewModel
    {
        ObservableCollection<ListViewerItem> Collection { get; set; }
        Func<string[], ListViewerItem> CreateItemHandler { get; set; }
        RelayCommand<ListViewerItem> RemoveItemCommand { get; }
        RelayCommand<ListViewer, ListViewerItem> EditItemCommand { get; }
        void AddItem();
    }
}
