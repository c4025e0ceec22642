/*
 * Converts between a semicolon-separated string of Days names and a seven-slot check list whose
 * slots run from Monday to Sunday.
 */
using System;
using System.Text;

namespace WelroTor.Lib.UI.Controls.Checkbox.WeekDaysSelector
{
    public class WeekDaysSelectorViewModel : BaseViewModel
    {
        private bool[] _checkList;
        public bool[] CheckList
        {
            get { return _checkList; }
            set { Set(ref _checkList, value); }
        }

        public WeekDaysSelectorViewModel(string days)
        {
            if (days == null)
            {
                days = string.Empty;
            }

            // Each slot is a substring test, so names may appear in any order and with any
            // separator, e.g. "Friday;Monday;" checks slots 0 and 4.
            CheckList = new[]
            {
                days.Contains(Days.Monday.ToString()),
                days.Contains(Days.Tuesday.ToString()),
                days.Contains(Days.Wednesday.ToString()),
                days.Contains(Days.Thursday.ToString()),
                days.Contains(Days.Friday.ToString()),
                days.Contains(Days.Saturday.ToString()),
                days.Contains(Days.Sunday.ToString())
            };
        }

        public string Stringify()
        {
            var sb = new StringBuilder();
            for (var i = 0; i < CheckList.Length; i++)
            {
                if (CheckList[i])
                    sb.Append(string.Format("{0};", (Days)i));
            }
            var ret = sb.ToString();
            return !string.IsNullOrEmpty(ret) ? ret : null;
        }
    }
}
