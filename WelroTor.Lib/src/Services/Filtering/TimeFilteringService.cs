/*
 * Decides whether an expert may copy trades at a given moment, and can turn its copy switches back
 * on. CheckCopying dispatches on the concrete expert type. Receivers must pass the order-type,
 * access-or-expiry and time-window checks; sources need only the order-type and time-window
 * checks. The time-window check combines an optional day filter, kept as semicolon-separated
 * weekday names or days of the month, with an optional hour interval that may wrap past midnight.
 */
using System.Linq;
using Common.Dependency.Data;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;

namespace WelroTor.Lib.Services.Filtering
{
  public class TimeFilteringService
  {
    public bool FixCopying(IExpertData expert)
    {
      switch (expert)
      {
        case BaseSourceData sourceData:
          // Chained assignment sets each listed flag to true. Receivers also get AllowAccess,
          // which lets them pass the expiry check.
          sourceData.CopyingOrderByType = sourceData.CopyPendingOrders = true;
          return true;
        case BaseReceiverData receiverData:
          receiverData.AllowAccess = receiverData.CopyingOrderByType = receiverData.CopyPendingOrders = true;
          return true;
        default:
          return false;
      }
    }

    public bool CheckCopying(IExpertData expert, System.DateTime timeVerify = default(System.DateTime))
    {
      // default(DateTime) stands for the current time, so midnight of 1 January, year 1, cannot be
      // checked explicitly.
      if (timeVerify == default(System.DateTime))
      {
        timeVerify = System.DateTime.Now;
      }

      switch (expert)
      {
        case BaseReceiverData receiverData:
          return OrderTypeVerify(receiverData) &&
                 ExpirationTimeVerify(receiverData, timeVerify) &&
                 CopyTimeVerify(receiverData, timeVerify);
        case BaseSourceData sourceData:
          return OrderTypeVerify(sourceData) &&
                 CopyTimeVerify(sourceData, timeVerify);
        default:
          return false;
      }
    }

    #region Copying verification

    private bool OrderTypeVerify(IExpertData expert)
    {
      return expert.CopyingOrderByType || expert.CopyPendingOrders;
    }

    private bool ExpirationTimeVerify(BaseReceiverData expert, System.DateTime dateTime)
    {
      // AllowAccess passes whatever the expiry. Otherwise an expiration date must be set and must
      // be strictly later than dateTime.
      return expert.AllowAccess || (expert.IsExpirationDate && expert.ExpirationTime > dateTime);
    }

    public bool CopyTimeVerify(IExpertData expert, System.DateTime dateTime)
    {
      if (!expert.IsCopySpecificTime)
      {
        return true;
      }

      bool byDayFilteringSuccess = FilteringByDay(expert, dateTime);

      if (!expert.IsCopyCertainHours)
      {
        return byDayFilteringSuccess;
      }

      System.TimeSpan startIntervalTime = expert.StartIntervalTime.TimeOfDay;
      System.TimeSpan endIntervalTime = expert.EndIntervalTime.TimeOfDay;
      System.TimeSpan timeOfDay = dateTime.TimeOfDay;

      // An end earlier than the start wraps past midnight; for example, 22:00 to 06:00 accepts
      // 23:30 and 05:00 but not 12:00. Both bounds are inclusive, and only the time of day of the
      // interval values is used.
      bool byHourSuccess = endIntervalTime < startIntervalTime
        ? timeOfDay >= startIntervalTime || timeOfDay <= endIntervalTime
        : timeOfDay >= startIntervalTime && timeOfDay <= endIntervalTime;

      return byDayFilteringSuccess && byHourSuccess;
    }

    private bool FilteringByDay(IExpertData expert, System.DateTime timeVerify)
    {
      bool weekDayFilter = !string.IsNullOrWhiteSpace(expert.CopyWeekDay);
      bool monthDayFilter = !string.IsNullOrWhiteSpace(expert.CopyMonthDay);

      if (!weekDayFilter && !monthDayFilter)
      {
        return true;
      }

      if (weekDayFilter && monthDayFilter)
      {
        // With both filters set, the day must match both; for example, weekdays "Monday;Friday"
        // with month days "1;15" accept only a Friday that falls on the 15th.
        return IsExist(expert.CopyWeekDay, timeVerify.DayOfWeek.ToString())
          && IsExist(expert.CopyMonthDay, timeVerify.Day.ToString());
      }

      return weekDayFilter
        ? IsExist(expert.CopyWeekDay, timeVerify.DayOfWeek.ToString())
        : IsExist(expert.CopyMonthDay, timeVerify.Day.ToString());
    }

    private bool IsExist(string arrayString, string value)
    {
      // The match is exact and case-sensitive against English DayOfWeek names or unpadded day
      // numbers, so entries such as " Monday" or "05" never match.
      return arrayString.Split(';').Any(x => x == value);
    }

    #endregion Copying verification
  }

}
