/*
 * Backs the setting that limits copying to chosen hours, weekdays or month days. The constructor
 * builds a CopyAtSpecificTimeViewModel from the expert data and hands it the TimeTemplate element
 * declared in XAML. Save later reads the switch, the interval and the day selections back from
 * that view model into the terminal's expert data. Nothing is written back until Save runs.
 */
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using Common.Dependency.Data;
using Common.Dependency.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using Helpers = WelroTor.Lib.UI.Controls.Settings.Models.Helpers;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyAtSpecificTime
{
    /// <summary>
    /// Interaction logic for the setting control
    /// </summary>
    public partial class CopyAtSpecificTime : UserControl, ILocalizationNode, ISettingControl
    {
        /// <summary>
        /// Localization items whose keys come from nameof, so renaming a field also changes its
        /// lookup key.
        /// </summary>
        public class Labels : LocalizationNode
        {
            public static LocalizationItem Label_0 = new LocalizationItem(
                "Copy at the specified time",
                nameof(Label_0));
                
            public static LocalizationItem Label_1 = new LocalizationItem(
                "Time template:",
                nameof(Label_1));
                
            public static LocalizationItem Label_2 = new LocalizationItem(
                "Set copying interval:",
                nameof(Label_2));
                
            public static LocalizationItem Label_3 = new LocalizationItem(
                "Select days of the week for copying:",
                nameof(Label_3));
                
            public static LocalizationItem Label_4 = new LocalizationItem(
                "Choose dates in the month for copying:",
                nameof(Label_4));
        }
        
        /// <summary>
        /// The role argument is ignored, and tags are parsed from this control's type together with
        /// its view model type.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType role = RoleType.Source) => 
            Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType, typeof(CopyAtSpecificTimeViewModel));

        /// <summary>
        /// Data context binding for label
        /// </summary>
        public CopyAtSpecificTimeViewModel Context => 
            DataContext as CopyAtSpecificTimeViewModel;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CopyAtSpecificTime(WelroTor.Lib.Data.Expert.ExpertData data)
        {
            /* Initializes control from xaml */
            InitializeComponent();

            /* Create ViewModel */
            DataContext = new CopyAtSpecificTimeViewModel(data)
            {
                TimeTemplateContext = TimeTemplate
            };
        }

        /// <summary>
        /// Save all the data from wpf form fields
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            IExpertData data = terminal.ExpertData;
            
            var isOn = Context.SwitcherProperty.IsOnChecked;
            // Hour-based copying is stored only when the switch is on and the view model's
            // IsEqualTime returns false; with the switch off it is always false.
            data.IsCopyCertainHours = isOn && !Context.IsEqualTime();
            // With the switch off, both interval ends are reset to default(DateTime) rather than
            // keeping the last picked times.
            data.StartIntervalTime = isOn ? Context.TimeBeginContext.Value : default(DateTime);
            data.EndIntervalTime = isOn ? Context.TimeEndContext.Value : default(DateTime);
            // Day selections are null when the switch is off; when it is on, they are whatever
            // Stringify returns.
            data.CopyWeekDay = isOn ? Context.WeekDaysContext.Stringify() : null; 
            data.CopyMonthDay = isOn ? Context.MonthDaysContext.Stringify() : null;
            // This line must come after the assignments above because it reads the values they
            // just stored. For example, with the switch off every input is false or null, so
            // IsCopySpecificTime is false.
            data.IsCopySpecificTime = isOn && (data.IsCopyCertainHours 
                                        || data.CopyWeekDay != null 
                                        || data.CopyMonthDay != null);

            // There is no failing path, so the result is always true.
            return true;
        }
    }
}
