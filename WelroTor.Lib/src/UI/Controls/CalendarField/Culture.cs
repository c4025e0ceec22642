/*
 * Keeps the current culture when it is ja-JP and otherwise builds a new en-US culture.
 */
using System.Globalization;

namespace WelroTor.Lib.UI.Controls.CalendarField
{
    public static class Culture
    {
        public static CultureInfo Info
        {
            get { return CultureInfo.CurrentCulture.Name == "ja-JP" ? CultureInfo.CurrentCulture : new CultureInfo("en-US"); }
        }
    }
}
