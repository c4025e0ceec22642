using System;
using System.Globalization;
using Common.Constants;
using Common.Primitives.Enums;

namespace WelroTor.App
{
    /// <summary>
    /// The trial rule: Const.DEMO_TRIAL_DAYS from the start date that the registry's Date keeps,
    /// with at most Const.MAX_ALLOWED_SOURCES_IN_DEMO_VERSION sources and
    /// MAX_ALLOWED_RECEIVERS_IN_DEMO_VERSION receivers.
    /// </summary>
    public static class Trial
    {
        public const string DATE_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// Days left from the start date; none for a date that can't be read or lies ahead.
        /// </summary>
        public static int DaysLeft(string startDate, DateTime today)
        {
            if (!DateTime.TryParseExact(startDate, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out var start) || start > today.Date)
                return 0;
            return Math.Max(0, Const.DEMO_TRIAL_DAYS - (today.Date - start).Days);
        }

        /// <summary>
        /// Whether one more terminal of the role fits beside the count already there.
        /// </summary>
        public static bool CanAdd(RoleType role, int count) =>
            count < (role == RoleType.Source ? Const.MAX_ALLOWED_SOURCES_IN_DEMO_VERSION : Const.MAX_ALLOWED_RECEIVERS_IN_DEMO_VERSION);
    }
}
