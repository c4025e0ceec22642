/*
 * Adapts the shared list viewer to log rows. The base receives the row factory, the starting items
 * and the fixed values 1 and "Log". Adding an item by hand is not supported and throws
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Common.Primitives;
using WelroTor.Lib.Data;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Models
{
    public class LogsViewModel : ListViewerViewModel
    {
        public LogsViewModel(Func<string[], ListViewerItem> createItemHandler,
            IEnumerable<ListViewerItem> collection = null) : base(createItemHandler, collection, 1, "Log")
        {
        }

        public override void AddItem()
        {
            throw new NotImplementedException();
        }

    }
}
