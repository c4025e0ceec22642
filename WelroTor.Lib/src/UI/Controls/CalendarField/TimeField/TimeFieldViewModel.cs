/*
 * View model for an hour-and-minute field that changes by mouse wheel or by clicks on the hour or
 * minute part. Every change passes through the Value setter. The setter refreshes both display
 * texts and hands the new value to the optional Changer callback. A subtraction that would go
 * below DateTime.MinValue falls back to a default value instead of throwing.
 */
using System;
using System.Windows.Input;
using WelroTor.Lib.UI.Commands.Base;


namespace WelroTor.Lib.UI.Controls.CalendarField.TimeField
{
    public class TimeFieldViewModel
        : BaseViewModel
    {
        private readonly DateTime _defaultValue;
        private RelayCommand<string, MouseWheelEventArgs> _timeMouseWheelCommand;
        private RelayCommand _clearCommand;
        private RelayCommand<string, MouseEventArgs> _timeMouseDownCommand;
        private DateTime _value;
        
        public TimeFieldViewModel(DateTime value, Action<DateTime> changer = null)
        {
            // Value is set while Changer is still null, so the initial value is not reported to
            // the callback.
            Value = value;
            Changer = changer;

            // Four days past DateTime.MinValue at 00:00, so it displays as 00:00 and leaves room
            // for a later subtraction.
            _defaultValue = new DateTime(1, 1, 5);
        }

        public RelayCommand<string, MouseWheelEventArgs> TimeMouseWheelCommand =>
            _timeMouseWheelCommand ?? (_timeMouseWheelCommand =
                new RelayCommand<string, MouseWheelEventArgs>((part, arg) =>
                {
                    // A positive wheel Delta steps up, and any other Delta, including zero, steps
                    // down. Going past 23:59 rolls into the next day, which the HH and mm texts do
                    // not show.
                    Value = part switch
                    {
                        "Hour" => arg.Delta > 0 ? Value.AddHours(1) : SubtractHours(),
                        "Minute" => arg.Delta > 0 ? Value.AddMinutes(1) : SubtractMinutes(),
                        _ => Value
                    };
                    // Marking the routed event handled keeps outer handlers, such as a scroll
                    // container, from also acting on it.
                    arg.Handled = true;
                }));

        public RelayCommand ClearCommand =>
            _clearCommand ?? (_clearCommand = new RelayCommand(_ => { Value = _defaultValue; }));

        public RelayCommand<string, MouseEventArgs> TimeMouseDownCommand =>
            _timeMouseDownCommand ?? (_timeMouseDownCommand = new RelayCommand<string, MouseEventArgs>((part, arg) =>
            {
                Value = part switch
                {
                    "Hour" => arg.LeftButton == MouseButtonState.Pressed ? Value.AddHours(1) :
                              arg.RightButton == MouseButtonState.Pressed ? SubtractHours() : Value,
                    "Minute" => arg.LeftButton == MouseButtonState.Pressed ? Value.AddMinutes(1) :
                                arg.RightButton == MouseButtonState.Pressed ? SubtractMinutes() : Value,
                    _ => Value
                };
                arg.Handled = true;
            }));
        
        public string TimeHourText => Value.ToString("HH");

        public string TimeMinuteText => Value.ToString("mm");

        private Action<DateTime> Changer { get; }

        private DateTime SubtractHours()
        {
            var value = Value;
            try
            {
                // Throws only on underflow, for example at 00:30 on 1 January of year 1; the value
                // then resets to the default.
                value = value.Subtract(new TimeSpan(0, 1, 0, 0));
            }
            catch (ArgumentOutOfRangeException)
            {
                value = _defaultValue;
            }

            return value;
        }

        private DateTime SubtractMinutes()
        {
            var value = Value;
            try
            {
                value = value.Subtract(new TimeSpan(0, 0, 1, 0));
            }
            catch (ArgumentOutOfRangeException)
            {
                value = _defaultValue;
            }

            return value;
        }

        public bool IsNotDefault()
        {
            return Value.Hour != 0 || Value.Minute != 0;
        }

        public DateTime GetMqlTimeOnly()
        {
            // Puts the hour and minute on 1 January 1970, dropping the date and the seconds.
            return new DateTime(1970, 1, 1, Value.Hour, Value.Minute, 0);
        }

        public DateTime Value
        {
            get => _value;
            set
            {
                // When Set reports no change, the setter returns before raising notifications or
                // calling Changer.
                if (!Set(ref _value, value)) { return; }

                OnPropertyChanged(nameof(TimeHourText));
                OnPropertyChanged(nameof(TimeMinuteText));
                Changer?.Invoke(Value);
            }
        }
    }
}
