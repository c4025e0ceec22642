/*
 * Converts between a semicolon-separated list of month days such as "1;15;31;" and a 31-slot check
 * list in which slot i stands for day i + 1.
 */
using System;
using System.Text;
using System.Linq;

namespace WelroTor.Lib.UI.Controls.Checkbox.MonthDaysSelector
{
    public class MonthDaysSelectorViewModel : BaseViewModel
    {
        private bool[] _checkList;
        public bool[] CheckList
        {
            get { return _checkList; }
            set { Set(ref _checkList, value); }
        }

        public MonthDaysSelectorViewModel(string days)
        {
            if (days == null)
            {
                days = string.Empty;
            }

            CheckList = new bool[31];
            if (days == string.Empty)
                return;

            // int.Parse throws on a non-numeric entry; numbers outside 1 to 31 are never matched
            // and so are dropped.
            var daysArr = days.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();


            for (var i = 0; i < CheckList.Length; i++)
            {
                CheckList[i] = daysArr.Contains(i + 1);
            }
        }

        public string Stringify()
        {
            var sb = new StringBuilder();
            for (var i = 0; i < CheckList.Length; i++)
            {
                if(CheckList[i])
                    sb.Append(string.Format("{0};", i + 1));
            }
            var ret = sb.ToString();
            // Returns null rather than an empty string when nothing is checked, which matches the
            // null input the constructor accepts.
            return !string.IsNullOrEmpty(ret) ? ret : null;
        }
    }
}
