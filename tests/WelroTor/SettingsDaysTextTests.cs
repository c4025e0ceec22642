/*
 * Checks that the day selectors parse saved day text into check lists and write the checked days
 * back in calendar order, each followed by a semicolon.
 */
using WelroTor.Lib.UI.Controls.Checkbox.MonthDaysSelector;
using WelroTor.Lib.UI.Controls.Checkbox.WeekDaysSelector;
using Xunit;

namespace WelroTor.Tests.WelroTor
{
    /// <summary>
    /// The copying days the settings window saves, in the text the time filter reads.
    /// </summary>
    public class SettingsDaysTextTests
    {
        [Fact]
        public void ChosenDaysAreWrittenAsTheTimeFilterReadsThem()
        {
            var week = new WeekDaysSelectorViewModel("Friday;Monday;");
            Assert.Equal(new[] { true, false, false, false, true, false, false }, week.CheckList);
            // Index 6 is Sunday; the output follows Monday-to-Sunday order, not input order.
            week.CheckList[6] = true;
            Assert.Equal("Monday;Friday;Sunday;", week.Stringify());
            Assert.Null(new WeekDaysSelectorViewModel(null).Stringify());

            // Day 40 is dropped as out of range; index 0 holds day 1.
            var month = new MonthDaysSelectorViewModel("15;1;40;");
            Assert.True(month.CheckList[0] && month.CheckList[14]);
            Assert.Equal("1;15;", month.Stringify());
            Assert.Null(new MonthDaysSelectorViewModel("").Stringify());
        }
    }
}
