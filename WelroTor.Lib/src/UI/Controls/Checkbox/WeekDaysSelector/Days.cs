/*
 * Weekdays numbered from Monday as 0, unlike DayOfWeek, where Sunday is 0.
 */
namespace WelroTor.Lib.UI.Controls.Checkbox.WeekDaysSelector
{
    public enum Days
    {
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}
