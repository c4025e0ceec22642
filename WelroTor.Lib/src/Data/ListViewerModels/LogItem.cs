using System;
using WelroTor.Lib.UI.Controls.ListViewer;

namespace WelroTor.Lib.Data.ListViewerModels
{
    /// <summary>
    /// One log entry in a list viewer: time, level, message and help link.
    /// </summary>
    public class LogItem : ListViewerItem
    {
        public LogItem()
        {
        }

        public LogItem(string[] values) : base(values)
        {
        }

        /// <summary>
        /// The time is written year first, so sorting the column as text sorts it by time.
        /// </summary>
        public LogItem(DateTime time, string level, string message, string link)
            : base(new[] { time.ToString("yyyy.MM.dd HH:mm:ss"), level, message, link })
        {
        }
    }
}
