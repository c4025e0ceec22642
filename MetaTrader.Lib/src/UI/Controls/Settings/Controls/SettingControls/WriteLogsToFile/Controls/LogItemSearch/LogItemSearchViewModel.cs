/*
 * Filters the log list as the user types. Every text change runs the command. On the first
 * non-empty search, the command snapshots the full set of log items; each search then replaces the
 * list's collection with the items whose values contain the text. Clearing the box restores the
 * snapshot and drops it. Because the snapshot persists between calls, each search filters the
 * unfiltered set rather than narrowing the previous result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.ListViewerModels;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.Context;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Models;


namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Controls.LogItemSearch
{
    public class LogItemSearchViewModel : BaseViewModel, ILocalizationNode
    {
        private RelayCommand<TextBoxContext> _textChangedEventCommand;

        private readonly LogsViewModel _listViewerContext;
        /// <summary>
        /// Unfiltered copy of the list. It is null while no filter is active.
        /// </summary>
        private List<LogItem> _tmpList;
        public static LocalizationItem SearchPlaceholder = new LocalizationItem("Search", nameof(SearchPlaceholder));
        public RelayCommand<TextBoxContext> TextChangedEventCommand
        {
            get => _textChangedEventCommand ?? (_textChangedEventCommand = new RelayCommand<TextBoxContext>(s =>
            {
                // Restoring happens only when a snapshot exists. An empty text with no snapshot
                // falls through and filters with an empty string, which Contains matches in any
                // value, so every item with at least one value stays.
                if (string.IsNullOrEmpty(s.Text) && _tmpList != null)
                {
                    _listViewerContext.Collection = new ObservableCollection<ListViewerItem>(_tmpList);
                    _tmpList = null;
                    return;
                }
                // Only LogItem entries enter the snapshot. Any other ListViewerItem is missing
                // from every filtered view and from the restored list.
                _tmpList ??= _listViewerContext.Collection.OfType<LogItem>().ToList();
                // The match is an ordinal, case-sensitive substring test. For example, typing
                // "err" keeps a row containing "error" but not one containing only "Error".
                _listViewerContext.Collection = new ObservableCollection<ListViewerItem>(_tmpList.Where(logItem => logItem.ItemValues.Any(value => value.Contains(s.Text))));
             }));
        }

        private TextBoxContext _customTextContext;
        public LogItemSearchViewModel(LogsViewModel listViewerContext)
        {
            _listViewerContext = listViewerContext;
            // The text box is built around the filter command, so its text changes reach the code
            // above.
            CustomTextContext = new TextBoxContext(TextChangedEventCommand) { Placeholder = SearchPlaceholder};

        }

        public TextBoxContext CustomTextContext
        { 
            get => _customTextContext;
            set => Set(ref _customTextContext, value);
        }
    }
}
