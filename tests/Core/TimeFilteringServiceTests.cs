/*
 * Tests how TimeFilteringService decides whether copying may run at a given moment. CheckCopying
 * takes a source or receiver settings object and a time, and FixCopying changes the settings so
 * that later checks pass. Every case starts from one fixed moment and moves to other days and
 * hours by adding offsets to it. xUnit builds the class anew for each test, so each test gets its
 * own service.
 */
using System;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Services.Filtering;
using Xunit;

namespace WelroTor.Tests.Core
{
    public class TimeFilteringServiceTests
    {
        private readonly TimeFilteringService _service = new TimeFilteringService();
        /// <summary>
        /// January 5, 2026 falls on a Monday. So AddDays(1) gives Tuesday the 6th, and AddHours(3)
        /// gives Tuesday at 02:00.
        /// </summary>
        private static readonly DateTime Monday5th2300 = new DateTime(2026, 1, 5, 23, 0, 0);

        [Fact]
        public void OrderTypesAccessAndExpiry()
        {
            // With both order-type flags off, the source copies nothing and the check fails.
            // FixCopying returns true and changes the settings, so the same check then passes.
            var source = new SourceData { CopyingOrderByType = false, CopyPendingOrders = false };
            Assert.False(_service.CheckCopying(source, Monday5th2300));
            Assert.True(_service.FixCopying(source));
            Assert.True(_service.CheckCopying(source, Monday5th2300));

            var receiver = new ReceiverData { AllowAccess = false, IsExpirationDate = true, ExpirationTime = Monday5th2300 };
            Assert.True(_service.CheckCopying(receiver, Monday5th2300.AddMinutes(-1)));
            // The receiver passes one minute before ExpirationTime but fails at that exact
            // instant, so the limit itself counts as expired.
            Assert.False(_service.CheckCopying(receiver, Monday5th2300));
            Assert.True(_service.FixCopying(receiver));
            Assert.True(_service.CheckCopying(receiver, Monday5th2300));
        }

        [Fact]
        public void WeekDaysMonthDaysAndAnHourWindowOverMidnight()
        {
            // CopyWeekDay is a semicolon-separated list of day names. Tuesday is not in it, so the
            // next day is refused.
            var source = new SourceData { IsCopySpecificTime = true, CopyWeekDay = "Sunday;Monday;" };
            Assert.True(_service.CheckCopying(source, Monday5th2300));
            Assert.False(_service.CheckCopying(source, Monday5th2300.AddDays(1)));

            source.CopyMonthDay = "6;";
            // Once both lists are set, a moment must match both: Monday the 5th fails the "6;"
            // month-day list. A null list does not restrict, so Tuesday the 6th passes once the
            // week-day list is cleared.
            Assert.False(_service.CheckCopying(source, Monday5th2300));
            source.CopyWeekDay = null;
            Assert.True(_service.CheckCopying(source, Monday5th2300.AddDays(1)));

            source.CopyMonthDay = null;
            source.IsCopyCertainHours = true;
            // Only the time of day is compared, since the dates are today's. This 22:00 to 02:00
            // window wraps past midnight: 23:00 and 02:00 pass, so the end is inclusive, and 03:00
            // fails.
            source.StartIntervalTime = DateTime.Today.AddHours(22);
            source.EndIntervalTime = DateTime.Today.AddHours(2);
            Assert.True(_service.CheckCopying(source, Monday5th2300));
            Assert.True(_service.CheckCopying(source, Monday5th2300.AddHours(3)));
            Assert.False(_service.CheckCopying(source, Monday5th2300.AddHours(4)));

            source.StartIntervalTime = DateTime.Today.AddHours(9);
            source.EndIntervalTime = DateTime.Today.AddHours(17);
            // In a window that does not wrap, 23:00 is outside. 17:00 (23:00 minus six hours)
            // passes, so the end hour again counts as inside.
            Assert.False(_service.CheckCopying(source, Monday5th2300));
            Assert.True(_service.CheckCopying(source, Monday5th2300.AddHours(-6)));
        }
    }
}
