/*
 * Backs the save-logs setting and the log viewer it opens. On construction it first imports any
 * pending terminal problem file into the log database, then loads each stored message whose
 * terminal name matches this expert into LogList. Each row holds the date, level text, message and
 * link. The import must precede the query so that freshly read lines appear. The button command
 * wraps LogList in a LogsViewModel with four column headers and shows it in a modal window with
 * the search box above it.
 */
using System;
using Common.Dependency;
using Common.Dependency.LogDatabase;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.ListViewerModels;
using WelroTor.Lib.Services.LogDatabase;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Windows.Modal;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Controls.LogItemSearch;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile.Models;
using System.Windows;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.WriteLogsToFile
{
    public class WriteLogsToFileViewModel : BaseViewModel
    {
        /// <summary>
        /// Column titles for the modal list, in the same order as the LogItem arguments used when
        /// rows are built: time, level, message, link.
        /// </summary>
        public class Headers : LocalizationNode
        {
            public static LocalizationItem Date = new LocalizationItem("Date", nameof(Date));
            public static LocalizationItem Level = new LocalizationItem("Log level", nameof(Level));
            public static LocalizationItem Message = new LocalizationItem("Message", nameof(Message));
            public static LocalizationItem Link = new LocalizationItem("Link", nameof(Link));
        }
        /// <summary>
        /// Display names for the numeric levels mapped by ParseLogType.
        /// </summary>
        public class LogTypes : LocalizationNode
        {
            public static LocalizationItem Message = new LocalizationItem("Message", nameof(Message));
            public static LocalizationItem Warning = new LocalizationItem("Warning", nameof(Warning));
            public static LocalizationItem Error = new LocalizationItem("Error", nameof(Error));
            public static LocalizationItem CopyOrder = new LocalizationItem("Copy order", nameof(CopyOrder));
            public static LocalizationItem Unknown = new LocalizationItem("Unknown", nameof(Unknown));
        }

        private RelayCommand _logClickCommand;
        private readonly ILogDbService _logDb;
        public static LocalizationItem ModalTitle = new LocalizationItem("Logs", nameof(ModalTitle));
        /// <summary>
        /// The command is created on first access and reused afterwards. Its parameter is ignored.
        /// </summary>
        public RelayCommand LogClickCommand => _logClickCommand ?? (_logClickCommand = new RelayCommand(x => 
        {
            OpenModal();
        }));

        /// <summary>
        /// Filled from the database in the constructor. Each opening of the modal wraps this same
        /// list.
        /// </summary>
        public ListViewerItemList<LogItem> LogList { get; set; }

        public WriteLogsToFileViewModel(ExpertData data)
        {
            // The log database is resolved from the service host. Both the import and the query
            // below use it.
            _logDb = Host.GetService<ILogDbService>();
            SwitcherProperty = new SettingSwitcherViewModel(data.WriteLoggingFileExperts);
            // The import runs before LogList is built, so lines read from the file are already
            // stored when the query runs.
            ParseLogFile(data);
            LogList = new ListViewerItemList<LogItem>();
            
            foreach (var log in _logDb.GetAllLogMessages())
            {
                // NameInScheme is the same value ParseLogFile stores as TerminalName, which ties
                // imported lines to this expert.
                if (log.TerminalName == data.NameInScheme)
                    LogList.Add(new LogItem(log.TimeGetMessage, ParseLogType(log.TypeMessage), log.MessageText, log.HelpAddress));
            }
        }

        /// <summary>
        /// Maps stored levels 0 to 3 to their display names. For example, 2 gives Error, and any
        /// other number, such as 7 or -1, gives Unknown.
        /// </summary>
        private string ParseLogType(int type)
        {
            switch (type)
            {
                case 0:
                    return LogTypes.Message;
                case 1:
                    return LogTypes.Warning;
                case 2:
                    return LogTypes.Error;
                case 3:
                    return LogTypes.CopyOrder;
                default:
                    return LogTypes.Unknown;
            }
        }
        private void ParseLogFile(ExpertData data)
        {
            // Without a terminal path nothing is imported, and only previously stored logs are
            // shown.
            if(string.IsNullOrWhiteSpace(data.MtPath))
                return;
            var collector = new TerminalErrorCollector(data.MtPath, data.TradingPlatform);
            


            if (collector.ErrorCollection == null)
                return;
            foreach (var item in collector.ErrorCollection)
            {
              
                // Fields may be separated by tabs or semicolons, even mixed in one line. For
                // example, "T;2;Failed;help", where T is a seconds count, yields that time, level
                // 2, message "Failed" and link "help".
                var separatedGroup = item.Split('\t', ';');
                // Lines with fewer than three fields, including blank lines, are skipped. If a
                // message itself contains a tab or semicolon, the text after it lands in the link
                // field.
                if (separatedGroup.Length < 3)
                    continue;
                // A line whose level field is not numeric, such as a header row, is skipped.
                if (!Int32.TryParse(separatedGroup[1], out var level))
                    continue;
                // Each accepted line becomes a database record. Since the collector already
                // deleted the source file, this record is what later loads read.
                _logDb.AddLog(new LogDbMessage()
                {
                    TerminalName = data.NameInScheme,
                    TerminalPath = data.MtPath,
                    TimeGetMessage = ToUnixTime(separatedGroup[0]),
                    TypeMessage = level,
                    MessageText = separatedGroup[2],
                    HelpAddress = separatedGroup.Length > 3 ? separatedGroup[3] : string.Empty
                });
            }
        }

        /// <summary>
        /// Reads the text as Unix seconds and returns local time. Text that is not a whole number
        /// yields the current time instead, and a number outside the range DateTimeOffset supports
        /// throws.
        /// </summary>
        private DateTime ToUnixTime(string dateTimeString)
        {
            return long.TryParse(dateTimeString, out var timeStamp) ? DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime : DateTime.Now;
        }
        /// <summary>
        /// Row factory passed to the list viewer. It builds a LogItem from raw string values.
        /// </summary>
        private LogItem CreateHandler(string[] values) => new LogItem(values);
        private void OpenModal()
        {
            // The search control gets this same context, so its filter replaces the rows of this
            // viewer, which starts from LogList.
            var context = new LogsViewModel(CreateHandler, LogList)
            {
                HeaderContexts = new HeaderViewModel[]
                {
                    new HeaderViewModel(Headers.Date),
                    new HeaderViewModel(Headers.Level),
                    new HeaderViewModel(Headers.Message),
                    new HeaderViewModel(Headers.Link)
                }
            };
            // A new viewer, context and search box are built on each click.
            var modal = new ListViewer(context, new LogItemSearch(context)) {MinWidth = 900};
            modal.SetHeaderMargin(new Thickness(0, 10, 0, 0));
            ModalWindow.Show(modal, ModalTitle);
        }

        private SettingSwitcherViewModel _switcherProperty;
        public SettingSwitcherViewModel SwitcherProperty
        {
            get { return _switcherProperty; }
            set { Set(ref _switcherProperty, value); }
        }
    }
}
