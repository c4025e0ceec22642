/*
 * Hosts the calendar control, limits the dates it offers and starts its view at the first of the
 * current month, then binds it to the CalendarFieldViewModel passed in; the nested nodes supply
 * the AM/PM and button captions.
 */
using System.CodeDom.Compiler;
using System.Windows.Markup;
using Common.Localization;

namespace WelroTor.Lib.UI.Controls.CalendarField
{
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CalendarField.xaml
    /// </summary>
    public partial class CalendarField : UserControl, ILocalizationNode
    {
        #region - Localization -

        public class TimeParts : LocalizationNode
        {
            public static LocalizationItem AM = new LocalizationItem("AM", "AM");
            public static LocalizationItem PM = new LocalizationItem("PM", "PM");
        }

        public class Buttons : LocalizationNode
        {
            public static LocalizationItem Clear = new LocalizationItem("Clear", "Clear");
            public static LocalizationItem Apply = new LocalizationItem("Apply", "Apply");
        }

        #endregion

        /// <summary>
        /// Null when the DataContext is not a CalendarFieldViewModel.
        /// </summary>
        public CalendarFieldViewModel Context => DataContext as CalendarFieldViewModel;
        public CalendarField(CalendarFieldViewModel context)
        {
            this.InitializeComponent();

            this.Calendar.BlackoutDates.AddDatesInPast();
            // Removes whichever blackout range sits at index 0 after the past-date range has been
            // added.
            this.Calendar.BlackoutDates.RemoveAt(0);
            // Subtracting Day - 1 days lands on the 1st of this month, keeping the time of day: on
            // the 15th it subtracts 14 days.
            this.Calendar.DisplayDateStart = DateTime.Now.Subtract(TimeSpan.FromDays(DateTime.Now.Day - 1));

            this.DataContext = context;

            
        }
    }
}
