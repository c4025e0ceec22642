/*
 * Backs a setting that limits copying to a daily time window plus selected week days and month
 * days. A fixed list of trading sessions acts as templates: choosing one writes its start and end
 * into the two time fields through ApplyTemplate. The constructor matches the saved start and end
 * against that list, or inserts a custom session at the front when nothing matches. The switch
 * callback moves the selection to the None session when turned off and back to the remembered one
 * when turned on.
 */
using System;
using Common.Localization;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.CalendarField.TimeField;
using WelroTor.Lib.UI.Controls.Checkbox.MonthDaysSelector;
using WelroTor.Lib.UI.Controls.Checkbox.WeekDaysSelector;
using WelroTor.Lib.UI.Controls.Fields.ComboBoxField;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyAtSpecificTime.Models;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyAtSpecificTime
{
    public class CopyAtSpecificTimeViewModel : BaseViewModel
    {
        #region private fields

        private RelayCommand _panelClosedCommand;
        /// <summary>
        /// Index of the session that was selected when the switch was last turned off, restored
        /// when it is turned on again; starts at 0.
        /// </summary>
        private int _tmpSessionSelectedIndex;
        private MonthDaysSelectorViewModel _monthDaysContext;
        private WeekDaysSelectorViewModel _weekDaysContext;
        private SettingSwitcherViewModel _switcherProperty;
        private ComboBoxField _timeTemplateContext;
        private TimeFieldViewModel _timeBeginContext;
        private TimeFieldViewModel _timeEndContext;
        private Session _sessionSelected;

        #endregion

        #region public methods

        public RelayCommand PanelClosedCommand
        {
            // Created lazily on first access; executing it does nothing.
            get { return _panelClosedCommand ?? (_panelClosedCommand = new RelayCommand(_ => { })); }
        }

        public ObservableCollection<Session> SessionCollection { get; set; }

        public CopyAtSpecificTimeViewModel(ExpertData data)
        {
            // The switch is built before SessionCollection is filled, so its callback returns
            // early while the collection is still null.
            SwitcherProperty = new SettingSwitcherViewModel(data.IsCopySpecificTime, value =>
            {
                if (SessionCollection == null) return;
                // IndexOf gives -1 when the selection is null or not in the list, and Math.Max
                // turns that into 0, the first entry (None, or a custom session if one was
                // inserted at the front).
                if (!value) _tmpSessionSelectedIndex = Math.Max(SessionCollection.IndexOf(SessionSelected), 0);
                // Turning off selects None, whose start and end are both 00:00, which resets both
                // time fields to midnight; turning on restores the remembered entry.
                SessionSelected = !value ? SessionCollection.First(s => s.City == Session.Сities.None) : SessionCollection[_tmpSessionSelectedIndex];
                ApplyTemplate();
            });

            // Index 0 holds None unless a custom session is inserted ahead of it below.
            SessionCollection = new ObservableCollection<Session>
            {
                new Session(Session.Сities.None),
                new Session(Session.Сities.Tokyo),
                new Session(Session.Сities.HongKong),
                new Session(Session.Сities.Singapore),
                new Session(Session.Сities.London),
                new Session(Session.Сities.Paris),
                new Session(Session.Сities.Frankfurt),
                new Session(Session.Сities.Zurich),
                new Session(Session.Сities.NewYork),
                new Session(Session.Сities.Chicago),
                new Session(Session.Сities.Wellington),
                new Session(Session.Сities.Sydney)
            };

            TimeBeginContext = new TimeFieldViewModel(data.StartIntervalTime);
            TimeEndContext = new TimeFieldViewModel(data.EndIntervalTime);

            // If neither time field reports a non-default value, SessionSelected is left null.
            if (TimeBeginContext.IsNotDefault() || TimeEndContext.IsNotDefault())
            {
                // DateTime equality compares the date as well as the time, down to milliseconds,
                // and the built-in sessions take today's date from DateTime.Parse, so a saved
                // value matches only if both parts agree.
                var session = SessionCollection.FirstOrDefault(s => s.Start == TimeBeginContext.Value && s.End == TimeEndContext.Value);
                if (session != null)
                    SessionSelected = session;
                else
                {
                    // The custom session goes to index 0, which moves None to index 1. Selecting
                    // it writes the same times back into the fields.
                    SessionCollection.Insert(0, new Session(TimeBeginContext.Value, TimeEndContext.Value));
                    SessionSelected = SessionCollection[0];
                }
            }

            WeekDaysContext = new WeekDaysSelectorViewModel(data.CopyWeekDay);
            MonthDaysContext = new MonthDaysSelectorViewModel(data.CopyMonthDay);
        }

        /// <summary>
        /// Only hours and minutes are compared, so seconds and the millisecond offsets of the
        /// built-in sessions are ignored; 08:00:00.003 and 08:00 count as equal.
        /// </summary>
        public bool IsEqualTime()
        {
            return TimeBeginContext.Value.Hour == TimeEndContext.Value.Hour &&
                   TimeBeginContext.Value.Minute == TimeEndContext.Value.Minute;
        }

        #endregion

        #region private methods

        private void ApplyTemplate()
        {
            // Skips the update while either time field does not exist yet.
            if (TimeBeginContext == null || TimeEndContext == null)
                return;

            TimeBeginContext.Value = SessionSelected.Start;
            TimeEndContext.Value = SessionSelected.End;
        }

        #endregion

        #region Properties

        public MonthDaysSelectorViewModel MonthDaysContext
        {
            get { return _monthDaysContext; }
            set { Set(ref _monthDaysContext, value); }
        }

        public WeekDaysSelectorViewModel WeekDaysContext
        {
            get { return _weekDaysContext; }
            set { Set(ref _weekDaysContext, value); }
        }

        public SettingSwitcherViewModel SwitcherProperty
        {
            get { return _switcherProperty; }
            set { Set(ref _switcherProperty, value); }
        }

        public ComboBoxField TimeTemplateContext
        {
            get { return _timeTemplateContext; }
            set { Set(ref _timeTemplateContext, value); }
        }

        public TimeFieldViewModel TimeBeginContext
        {
            get { return _timeBeginContext; }
            set { Set(ref _timeBeginContext, value); }
        }

        public TimeFieldViewModel TimeEndContext
        {
            get { return _timeEndContext; }
            set { Set(ref _timeEndContext, value); }
        }

        public Session SessionSelected
        {
            get { return _sessionSelected; }
            set
            {
                Set(ref _sessionSelected, value);
                // Every new selection overwrites both time fields with that session's times.
                ApplyTemplate();
            }
        }

        #endregion
    }
}
