/*
 * A numeric spinner control in which button presses, mouse wheel turns and typed text all end in
 * the Value property. Value rounds to RoundValue decimal places, drops changes smaller than one
 * unit of the last kept digit, and calls ValueChangedHandler only while the control is enabled. Up
 * and Down add or subtract Step on the dispatcher and clamp to MaxValue or MinValue. Typed text is
 * normalised, parsed, clamped and written back. The control is its own DataContext, so its XAML
 * binds directly to these commands and dependency properties.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WelroTor.Lib.UI.Commands.Base;

namespace WelroTor.Lib.UI.Controls.NumericUpDown
{
    public partial class NumericUpDown
    {
        #region  commands

        /// <summary>
        /// Created once on first access. The third argument picks the direction; the grid argument
        /// is not used here.
        /// </summary>
        private RelayCommand<Grid, MouseButtonEventArgs, ButtonTypes> _buttonCommand;

        public RelayCommand<Grid, MouseButtonEventArgs, ButtonTypes> ButtonCommand
        {
            get
            {
                return _buttonCommand ?? (_buttonCommand =
                           new RelayCommand<Grid, MouseButtonEventArgs, ButtonTypes>(
                               (g, e, t) =>
                               {
                                   // Only a left-button press steps the value; releases and other
                                   // buttons are ignored.
                                   if (e.ChangedButton != MouseButton.Left
                                       || e.ButtonState != MouseButtonState.Pressed)
                                       return;
                                   // A ButtonTypes value other than Up or Down falls through and
                                   // changes nothing.
                                   switch (t)
                                   {
                                       case ButtonTypes.Up:
                                           Up();
                                           break;
                                       case ButtonTypes.Down:
                                           Down();
                                           break;
                                   }
                               }));
            }
        }

        private RelayCommand<MouseWheelEventArgs> _buttonMouseWheelCommand;

        /// <summary>
        /// Wheel up steps up, anything else steps down; the event is marked handled so the wheel
        /// does not also scroll a parent.
        /// </summary>
        public RelayCommand<MouseWheelEventArgs> ButtonMouseWheelCommand =>
            _buttonMouseWheelCommand ?? (_buttonMouseWheelCommand =
                new RelayCommand<MouseWheelEventArgs>(
                    (e) =>
                    {
                        if (e.Delta > 0)
                            Up(true);
                        else
                            Down(true);

                        e.Handled = true;
                    }));

        private RelayCommand<TextBox> _textChangedEventCommand;

        public RelayCommand<TextBox> TextChangedEventCommand
        {
            get
            {
                // The cases are tried in order: empty text, a single trailing decimal point,
                // parsable text, and anything else.
                return _textChangedEventCommand ?? (_textChangedEventCommand = new RelayCommand<TextBox>(
                           (tb) =>
                           {
                               // A comma is taken as a decimal point, so "1,5" and "1.5" parse
                               // alike.
                               var text = tb.Text.Replace(',', '.');

                               // An emptied box falls back to MinValue rather than staying blank.
                               if (text.Length == 0)
                               {
                                   // The text is replaced, so the box never stays empty. The caret
                                   // moves to the end so typing continues after the restored
                                   // number.
                                   tb.Text = MinValue.ToString(CultureInfo.InvariantCulture);
                                   tb.CaretIndex = tb.Text.Length;
                               }
                               else if (text.Length > 1
                                        && text.Last() == '.'
                                        && text.Count(c => c == '.') == 1)
                               {
                                   // Text such as "12." is kept as typed so the user can go on
                                   // entering decimals. Value is not touched until the text parses
                                   // as a number.
                                   tb.Text = text;
                                   tb.CaretIndex = text.Length;
                               }
                               else if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture,
                                            out double result))
                               {
                                   // Parsed input is clamped to the limits, e.g. with MaxValue 100
                                   // typing 250 gives 100.
                                   var val = result > MaxValue ? MaxValue : result < MinValue ? MinValue : result;
                                   Value = val;
                                   // Typed text is kept when it was not clamped and ends in a zero
                                   // after the point: "1.50" stays "1.50" rather than becoming
                                   // "1.5". With RoundValue 0, "1.50" gives Value 2, which differs
                                   // from 1.5, so the box shows "2".
                                   tb.Text = Value == result && text.Contains('.') && text.Last() == '0'
                                       ? text
                                       : Value.ToString(CultureInfo.InvariantCulture);
                                   tb.CaretIndex = text.Length;
                               }
                               else
                               {
                                   // Unparsable input, e.g. "1a", is replaced by the last stored
                                   // Value.
                                   tb.Text = Value.ToString(CultureInfo.InvariantCulture);
                                   tb.CaretIndex = text.Length;
                               }
                           }));
            }
        }

        #endregion

        #region Binding Properties

        /// <summary>
        /// Defaults to false. It is read only by the IsEnabledChanged handler in the constructor.
        /// </summary>
        public static readonly DependencyProperty IsResetOnDisableProperty =
            DependencyProperty.Register(
                nameof(IsResetOnDisable),
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(false)
            );

        public bool IsResetOnDisable
        {
            get => (bool) GetValue(IsResetOnDisableProperty);
            set => SetValue(IsResetOnDisableProperty, value);
        }

        /// <summary>
        /// A callback held as a dependency property so it can be bound. It receives the new Value
        /// after each accepted change and when the control becomes enabled.
        /// </summary>
        public static readonly DependencyProperty ValueChangedHandlerProperty =
            DependencyProperty.Register(
                nameof(ValueChangedHandler),
                typeof(Action<double>),
                typeof(NumericUpDown),
                new PropertyMetadata(null)
            );

        public Action<double> ValueChangedHandler
        {
            get => (Action<double>) GetValue(ValueChangedHandlerProperty);
            set => SetValue(ValueChangedHandlerProperty, value);
        }

        /// <summary>
        /// The coerce callback rounds every stored value, including values set through bindings
        /// that bypass the CLR setter. A missing control falls back to 0 digits.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value),
                typeof(double),
                typeof(NumericUpDown),
                new PropertyMetadata(
                    (double) 0,
                    null,
                    (d, o) => Math.Round((double) o, (d as NumericUpDown)?.RoundValue ?? 0)));

        /// <summary>
        /// Every accepted change goes through this setter: typing, buttons, the wheel and the reset
        /// on disable.
        /// </summary>
        public double Value
        {
            get => (double) GetValue(ValueProperty);
            set
            {
                // Rounding before the comparison keeps stored values on the same digit grid as the
                // tolerance.
                value = RoundValue == 0 ? Math.Round(value) : Math.Round(value, RoundValue);

                // Changes smaller than one unit of the last digit are dropped; with RoundValue 2
                // that unit is 0.01.
                if (Math.Round(Math.Abs(Value - value), RoundValue) >= Tollerance)
                {
                    // SetValue runs the coerce callback, which rounds again with the same number
                    // of digits, so the stored value matches the rounded one.
                    SetValue(ValueProperty, value);

                    // При IsEnabled = false callback нет смысла вызывать, 
                    // т.к из-за особенностей binding'а всё равно Value получим рассчетный
                    if (IsEnabled)
                        ValueChangedHandler?.Invoke(Value);
                }
            }
        }

        /// <summary>
        /// The default range is 0 to 100. Up, Down and typed-text clamping all read both limits.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                nameof(MaxValue),
                typeof(double),
                typeof(NumericUpDown),
                new PropertyMetadata((double) 100));

        public double MaxValue
        {
            get => (double) GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                nameof(MinValue),
                typeof(double),
                typeof(NumericUpDown),
                new PropertyMetadata((double) 0));

        public double MinValue
        {
            get => (double) GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// The amount added or subtracted by each button press or wheel notch. The default is 1.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register(
                nameof(Step),
                typeof(double),
                typeof(NumericUpDown),
                new PropertyMetadata((double) 1));

        public double Step
        {
            get => (double) GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        /// <summary>
        /// The default is 2 decimal places. This setting controls rounding in the Value setter, in
        /// the coerce callback and in Tollerance.
        /// </summary>
        public static readonly DependencyProperty RoundValueProperty =
            DependencyProperty.Register(
                nameof(RoundValue),
                typeof(int),
                typeof(NumericUpDown),
                new PropertyMetadata(2));

        public int RoundValue
        {
            get => (int) GetValue(RoundValueProperty);
            set
            {
                // Digits are clamped to 0..8; values set through a binding or style skip this
                // clamp.
                value = value < 0 ? 0 : (value > 8 ? 8 : value);

                SetValue(RoundValueProperty, value);
            }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title),
                typeof(string),
                typeof(NumericUpDown),
                new PropertyMetadata(null));

        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        #endregion

        #region Instance Methods

        public NumericUpDown()
        {
            InitializeComponent();
            // With the control as its own DataContext, bindings inside its XAML resolve against
            // the control rather than any inherited context.
            DataContext = this;

            // Each new control starts at the full 100 ms delay.
            _sleep = DEFAULT_SLEEP;

            // Enabling re-reports the current value; disabling resets to MinValue only when
            // IsResetOnDisable is set.
            IsEnabledChanged += (s, a) =>
            {
                // NewValue is the boxed new IsEnabled value.
                if ((bool) a.NewValue)
                    ValueChangedHandler?.Invoke(Value);
                else if (IsResetOnDisable)
                    Value = MinValue;
            };
        }

        #endregion

        private const int DEFAULT_SLEEP = 100;
        private const int MIN_SLEEP = 10;
        private int _sleep;

        private void Up(bool isWheel = false)
        {
            // Dispatcher.Invoke runs the step synchronously at Input priority on the control's UI
            // thread. A caller on another thread blocks until the step finishes.
            Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
            {
                // A step past the limit lands exactly on the limit instead, e.g. 99.5 with step 1
                // and max 100 gives 100.
                if ((Value + Step) <= MaxValue)
                {
                    // The += goes through the Value setter, so the sum is rounded and the handler
                    // fires only if the change reaches Tollerance.
                    Value += Step;

                    // Wheel steps leave the delay as it is; only button steps shorten it.
                    if (!isWheel)
                        SetSleep();
                }
                else
                {
                    Value = MaxValue;
                }
            }));
        }

        private void Down(bool isWheel = false)
        {
            Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
            {
                // This mirrors Up. For example, 0.4 with step 1 and minimum 0 gives 0, not -0.6.
                if ((Value - Step) >= MinValue)
                {
                    Value -= Step;

                    if (!isWheel)
                        SetSleep();
                }
                else
                {
                    // The value lands exactly on MinValue, and the delay is not shortened.
                    Value = MinValue;
                }
            }));
        }

        /// <summary>
        /// Each button step shortens the delay by 1 ms from 100, stopping at 10.
        /// </summary>
        private void SetSleep()
        {
            // After 90 button steps from 100 the delay reaches 10 and stays there.
            _sleep = _sleep > MIN_SLEEP ? _sleep - 1 : MIN_SLEEP;
        }

        /// <summary>
        /// One unit in the last kept digit: RoundValue 3 gives 0.001, and 0 gives 0, so any
        /// whole-number change passes.
        /// </summary>
        private double Tollerance
        {
            get
            {
                // A tolerance of 0 makes the setter's >= test true even for a zero difference, so
                // assigning the same whole value calls ValueChangedHandler again.
                if (RoundValue == 0)
                    return 0;

                double toll = 1;

                // The loop divides by 10 once per digit. RoundValue 2 gives 1, then 0.1, then
                // 0.01.
                for (var i = RoundValue; i > 0; i--)
                {
                    toll /= 10;
                }

                return toll;
            }
        }
    }
}
