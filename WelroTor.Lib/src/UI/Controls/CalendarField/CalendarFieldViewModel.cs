/*
 * Holds the date-time behind the calendar field and keeps it either empty (DateTime default) or at
 * least a minute ahead of now. It mirrors that value to an embedded TimeFieldViewModel, which
 * writes edits back through a callback. The AM/PM flags and the display text derive from Value,
 * and Apply or Clear close the popup.
 */
using System;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.CalendarField.TimeField;

namespace WelroTor.Lib.UI.Controls.CalendarField
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class CalendarFieldViewModel : BaseViewModel
    {

        #region Properties

        private RelayCommand _clearCommand;
        public RelayCommand ClearCommand
        {
            get { return this._clearCommand ?? (this._clearCommand = new RelayCommand(x => Clear(), null)); }
        }


        private RelayCommand _applyCommand;
        public RelayCommand ApplyCommand
        {
            get { return this._applyCommand ?? (this._applyCommand = new RelayCommand(x => Apply(), null)); }
        }

        private TimeFieldViewModel _timeFieldContext;
        
        private bool _isOpen;
        public bool IsOpen
        {
            get
            {
                return this._isOpen;
            }
            set
            {
                this.Set(ref this._isOpen, value);

                // Opening while the value is empty seeds one minute from now.
                if (this.Value == default(DateTime) && this.IsOpen)
                    this.Value = DateTime.Now.AddMinutes(1);
            }
        }

        private DateTime _value;
        public DateTime Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // A default value passes through and means empty; a past value becomes now plus
                // one minute, e.g. 09:00 set at 09:30 is stored as 09:31.
                DateTime? local = value == default(DateTime) ? default(DateTime) : new DateTime?(value < DateTime.Now ? DateTime.Now.AddMinutes(1) : value);
                // When Set reports no change, no notifications fire and TimeFieldContext is not
                // written, which ends the round trip when the time field writes the same value
                // back.
                if (!this.Set(ref this._value, local ?? default(DateTime)))
                    return;

                this.OnPropertyChanged("DateTimeText");
                this.OnPropertyChanged("IsAm");
                this.OnPropertyChanged("IsPm");

                if (this.TimeFieldContext != null)
                    this.TimeFieldContext.Value = Value;
            }
        }

        public bool IsAm
        {
            get
            {
                return this.Value.Hour < 12;
            }
            set
            {
                // The assigned value is ignored: in the afternoon this moves back 12 hours (15:00
                // to 03:00), and the Value setter may then lift the result to now plus one minute.
                if (this.IsPm)
                    this.Value = this.Value.Subtract(new TimeSpan(0, 12, 0, 0));
            }
        }

        public bool IsPm
        {
            get
            {
                return this.Value.Hour >= 12;
            }
            set
            {
                if (this.IsAm)
                    this.Value = this.Value.AddHours(12.0);
            }
        }

        public string DateTimeText
        {
            get
            {
                return this.Value.ToString("MM/dd/yyyy HH:mm:ss tt", Culture.Info);
            }
        }

        public TimeFieldViewModel TimeFieldContext
        {
            get { return this._timeFieldContext; }
            set { Set(ref this._timeFieldContext, value); }
        }

        #endregion

        public CalendarFieldViewModel(DateTime value)
        {
            // Created before Value is set so that the first assignment is pushed into the time
            // field.
            this.TimeFieldContext = new TimeFieldViewModel(value, v => this.Value = v);
            this.Value = value;
        }

        public virtual void Apply()
        {
            this.IsOpen = false;
        }

        public virtual void Clear()
        {
            // Default bypasses the past-date clamp, so the field becomes empty rather than now
            // plus a minute.
            this.Value = default(DateTime);
            this.IsOpen = false;
        }
    }
}
