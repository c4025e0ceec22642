/*
 * Lets the user set stop-copying conditions on equity and drawdown, a daily drawdown reset and,
 * for Receiver data only, closing all orders when a condition is met. StopCopying builds a
 * StopCopyingViewModel from the ExpertData, and Save reads its thresholds, checkbox states and
 * reset time into terminal.ExpertData. The view model keeps parallel arrays indexed 0 equity
 * value, 1 equity percent, 2 drawdown value, 3 drawdown percent, where a stored zero means the
 * condition is off. Checkbox events keep the reset and receiver options enabled only while a
 * matching condition is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Common.Dependency.Data;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Controls.CalendarField.TimeField;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.WarningPanel;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.StopCopying;
/// <summary>
///     Логика взаимодействия для StopCopying.xaml
/// </summary>
public partial class StopCopying : ISettingControl
{
    public static LocalizationItem Label = new("Stop copying if:", nameof(Label));
    /// <summary>
    /// True when any of the four stored thresholds was nonzero at construction; it is not
    /// recomputed after edits or Save.
    /// </summary>
    public readonly bool IsUsed;

    public StopCopying(ExpertData data)
    {
        InitializeComponent();
        DataContext    = new StopCopyingViewModel(data);
        IsUsed = data.StopTradingOnDrawdownPercent          != 0m
                 || data.StopTradingWhenEquityPercentIsLessThan != 0m
                 || data.StopTradingOnDrawdownValue             != 0m
                 || data.StopTradingWhenEquityIsLessThan        != 0m;
    }

    public StopCopyingViewModel Context
    {
        get
        {
            return DataContext as StopCopyingViewModel;
        }
    }

    public static List<SearchItem> GetTags(RoleType c = default(RoleType))
    {
        // Unlike the single-value controls, this also passes StopCopyingViewModel, where the
        // Warning and Checkboxes texts are declared.
        return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType, typeof(StopCopyingViewModel));
    }

    public bool Save(ITerminalViewModel terminal)
    {
        // Writes into terminal.ExpertData, not into the data object given to the constructor.
        var expert = terminal.ExpertData;
        // GetValue indexes follow the view model arrays; each returns zero when the master switch
        // IsEnabledProperty is off or its checkbox is unchecked, which is how a condition is
        // stored as disabled.
        expert.StopTradingWhenEquityIsLessThan       = Context.GetValue(0);
        expert.StopTradingWhenEquityPercentIsLessThan = Context.GetValue(1);
        expert.StopTradingOnDrawdownValue            = Context.GetValue(2);
        expert.StopTradingOnDrawdownPercent          = Context.GetValue(3);
        expert.IsDrawdownResetAtTime                 = Context.IsEnabledProperty && Context.IsEnabledDrawdownResetTime;
        // The reset time is written whatever the checkbox states, so a reset that is switched off
        // still keeps the chosen hour.
        expert.DrawdownResetTime                     = Context.DrawdownResetTimeContext.GetMqlTimeOnly();
        // This class updates IsEnableReceiverOptionsCheckbox only from handlers hooked in
        // ReceiverInit, so for non-Receiver data it stays false and the short circuit stops before
        // ReceiverCbContext, which is then null.
        expert.CloseAllPositionsOnStopTrading        = Context.IsEnabledProperty && Context.IsEnableReceiverOptionsCheckbox && Context.ReceiverCbContext.IsCheckedProperty;

        return true;
    }

    /// <summary>
    /// Localized help texts for the four conditions and the daily reset.
    /// </summary>
    public class HelpInfo : LocalizationNode
    {
        public static LocalizationItem Info_EquityValue   = new("Equity is your account balance plus the floating profit/loss of your open positions.\n\nWhen you open the trade (and the price goes against you), the balance remains the same until you close the trade.\n\nYour equity is changing with the market changes.\n\nUsing WelroTor, you can adjust the setting to stop copying if the equity level has descended to some preset value.", nameof(Info_EquityValue));

        public static LocalizationItem Info_EquityPercent = new("Equity percentage refers to the portion of a trader's account balance that is currently being used to hold open positions. It is calculated by dividing the current equity (the account balance plus any unrealized profits or losses) by the account balance and expressing the result as a percentage.\n\nFor example, if a trader has an account balance of $10,000 and current equity is $12,000, the equity percentage would be 120%.\n\nEquity percentage is an important metric that traders use to manage their risk and determine the size of their positions.", nameof(Info_EquityPercent));

        public static LocalizationItem Info_DrawdownValue = new("The drawdown value is the difference between the biggest balance on your account and the current balance.\n\nYou can set a critical disposable money difference you can afford to lose over a certain period.\n\nIt is a must-have feature for money management.", nameof(Info_DrawdownValue));

        public static LocalizationItem Info_DrawdownPercent = new("The drawdown percent is the ratio of your current balance to the biggest balance on your account (in %).\n\nYou can set a critical percentage of your disposable money you can afford to lose over a certain period of time.\n\nIt is a must-have feature for money management.", nameof(Info_DrawdownPercent));

        public static LocalizationItem Info_DrawdownReset = new("Сopier resets the current drawdown value, considering it a new starting point at the specified hour.\n\nExample of use: Suppose you have an initial balance of $1000 and set a drawdown limit of 5%. At 2:00 AM each day, the drawdown is reset.\n\nIf the drawdown amounted to $30 (3%) during the day, the copier recalculates it as a new starting point.\n\nNow it monitors to ensure the equity does not fall below $970 - 5% ($48.50), even though the drawdown remains at $30.", nameof(Info_DrawdownReset));
    }
}

/// <summary>
/// Keeps the editable thresholds and the checkbox view models that decide which of them Save
/// stores.
/// </summary>
public class StopCopyingViewModel : BaseViewModel
{
    /// <summary>
    /// Shown for Receiver data only, as a Messages item that ReceiverInit adds collapsed.
    /// </summary>
    public static LocalizationItem Warning = new("If at least one of the conditions below is true, all new orders in your Receiver account will keep closing. The orders will stop closing when all of the conditions below are no longer met (or if the setting is being reset).", nameof(Warning));

    /// <summary>
    /// True while any of the four condition checkboxes is checked; maintained only for Receiver
    /// data.
    /// </summary>
    private bool _isEnableReceiverOptionsCheckbox;

    /// <summary>
    /// Collapsed unless the data is ReceiverData, in which case ReceiverInit makes it Visible.
    /// </summary>
    private Visibility _receiverOptionsVisibility;

    private CheckboxViewModel _receiverCbContext;

    /// <summary>
    /// True while either drawdown checkbox, index 2 or 3, is checked.
    /// </summary>
    private bool _isEnabledDrawdownReset;

    private TimeFieldViewModel _drawdownResetTimeContext;

    private bool _isEnabledDrawdownResetTime;

    private CheckboxViewModel _drawdownResetCbContext;

    private List<InfoItem> _messages;

    /// <summary>
    /// Threshold per condition, with the same indexing as _checkboxContext and GetValue.
    /// </summary>
    private double[] _numericValues;

    private bool[] _enabledList;

    private CheckboxViewModel[] _checkboxContext;

    /// <summary>
    /// Master switch read by GetValue and Save; this class never sets it, so it stays false until
    /// changed from outside, and Save then turns every condition off.
    /// </summary>
    private bool _isEnabledProperty;

    public StopCopyingViewModel(ExpertData data)
    {
        ReceiverOptionsVisibility = Visibility.Collapsed;

        // Вычисляем числовые значения
        NumericValues = [
            decimal.ToDouble(data.StopTradingWhenEquityIsLessThan),
            decimal.ToDouble(data.StopTradingWhenEquityPercentIsLessThan),
            decimal.ToDouble(data.StopTradingOnDrawdownValue),
            decimal.ToDouble(data.StopTradingOnDrawdownPercent)
        ];

        // Each box starts checked only when its stored value is nonzero.
        CheckboxContext =
        [

                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_EquityValue,
                    IsCheckedProperty    = NumericValues[0] != 0d
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_EquityPercent,
                    IsCheckedProperty    = NumericValues[1] != 0d
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_DrawdownValue,
                    IsCheckedProperty    = NumericValues[2] != 0d
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_DrawdownPercent,
                    IsCheckedProperty    = NumericValues[3] != 0d
                }
        ];

        // Runs after the checkboxes are built, so a stored 0 leaves the drawdown-percent box
        // unchecked while the field shows 50; unless the user checks it, GetValue still returns
        // zero for index 3.
        if (NumericValues[3] == 0d)
        {
            NumericValues[3] = 50d; // default value 50%
        }

        // Take(4) covers all four condition checkboxes; OnPropertyChanged and the property name
        // are passed to the helper along with them.
        EnabledList = Helpers.GetEnabledList(CheckboxContext.Take(4).ToArray(), OnPropertyChanged, nameof(EnabledList));
        DrawdownResetInit(data);

        // For other ExpertData the receiver checkbox and Messages stay null and the receiver
        // options stay collapsed.
        if (data is ReceiverData receiverData)
        {
            ReceiverInit(receiverData);
        }
    }

    /// <summary>
    /// Hooks the two drawdown checkboxes so IsEnabledDrawdownReset follows them, runs the handler
    /// once to set the starting state, then builds the reset time field and checkbox from the
    /// stored reset settings.
    /// </summary>
    private void DrawdownResetInit(IExpertData data)
    {
        var items = CheckboxContext.Skip(2);
        foreach (var item in items)
        {
            item.CheckedEnabledChanged += OnCheckedEnabledChanged;
        }

        OnCheckedEnabledChanged();

        DrawdownResetTimeContext      = new TimeFieldViewModel(data.DrawdownResetTime);
        DrawdownResetCbContext        = new CheckboxViewModel { CheckboxTextProperty = Checkboxes.Checkbox_DrawdownReset, IsCheckedProperty = data.IsDrawdownResetAtTime };
        DrawdownResetCbContext.CheckedEnabledChanged += value => IsEnabledDrawdownResetTime = value;
        // The handler was attached after IsCheckedProperty was set in the initializer, so the
        // starting state is copied by hand.
        IsEnabledDrawdownResetTime                   = DrawdownResetCbContext.IsCheckedProperty;
    }

    /// <summary>
    /// Recomputes from both drawdown checkboxes instead of using the event's value, so unchecking
    /// one still leaves the reset enabled while the other is checked; the default lets the
    /// constructor call it with no argument.
    /// </summary>
    private void OnCheckedEnabledChanged(bool c = true)
    {
        IsEnabledDrawdownReset = CheckboxContext.Skip(2).Any(cb => cb.IsCheckedProperty);
    }

    /// <summary>
    /// Adds the warning, builds the close-all checkbox from the stored flag, and hooks all four
    /// condition checkboxes so the close-all option is enabled only while one is checked.
    /// </summary>
    private void ReceiverInit(ReceiverData rData)
    {
        Messages = [ new InfoItem(Warning, Visibility.Collapsed) ];
        ReceiverCbContext = new CheckboxViewModel { CheckboxTextProperty = Checkboxes.Checkbox_Receiver, IsCheckedProperty = rData.CloseAllPositionsOnStopTrading };
        foreach (var item in CheckboxContext)
        {
            item.CheckedEnabledChanged += SetEnabledReceiverOptionsCheckbox;
        }

        // The handlers were just attached, so the current state is applied once here.
        SetEnabledReceiverOptionsCheckbox();
        ReceiverOptionsVisibility = Visibility.Visible;
    }

    private void SetEnabledReceiverOptionsCheckbox(bool c = true)
    {
        IsEnableReceiverOptionsCheckbox = CheckboxContext.Any(cb => cb.IsCheckedProperty);
    }

    /// <summary>
    /// Index 0 to 3 as in NumericValues; an index outside that range throws from the array access.
    /// Example: with the master switch on, box 2 checked and NumericValues[2] at 250.5, it returns
    /// 250.5m; with box 2 unchecked it returns 0.
    /// </summary>
    public decimal GetValue(int index)
    {
        if (!IsEnabledProperty || !CheckboxContext[index].IsCheckedProperty)
        {
            return decimal.Zero;
        }

        return Convert.ToDecimal(NumericValues[index]);
    }

    public bool IsEnableReceiverOptionsCheckbox
    {
        get
        {
            return _isEnableReceiverOptionsCheckbox;
        }
        set
        {
            Set(ref _isEnableReceiverOptionsCheckbox, value);
        }
    }

    public Visibility ReceiverOptionsVisibility
    {
        get
        {
            return _receiverOptionsVisibility;
        }
        set
        {
            Set(ref _receiverOptionsVisibility, value);
        }
    }

    public CheckboxViewModel ReceiverCbContext
    {
        get
        {
            return _receiverCbContext;
        }
        set
        {
            Set(ref _receiverCbContext, value);
        }
    }

    public bool IsEnabledDrawdownReset
    {
        get
        {
            return _isEnabledDrawdownReset;
        }
        set
        {
            Set(ref _isEnabledDrawdownReset, value);
        }
    }

    public TimeFieldViewModel DrawdownResetTimeContext
    {
        get
        {
            return _drawdownResetTimeContext;
        }
        set
        {
            Set(ref _drawdownResetTimeContext, value);
        }
    }

    public bool IsEnabledDrawdownResetTime
    {
        get
        {
            return _isEnabledDrawdownResetTime;
        }
        set
        {
            Set(ref _isEnabledDrawdownResetTime, value);
        }
    }

    public CheckboxViewModel DrawdownResetCbContext
    {
        get
        {
            return _drawdownResetCbContext;
        }
        set
        {
            Set(ref _drawdownResetCbContext, value);
        }
    }

    public List<InfoItem> Messages
    {
        get
        {
            return _messages;
        }
        set
        {
            Set(ref _messages, value);
        }
    }

    public double[] NumericValues
    {
        get
        {
            return _numericValues;
        }
        set
        {
            Set(ref _numericValues, value);
        }
    }

    public bool[] EnabledList
    {
        get
        {
            return _enabledList;
        }
        set
        {
            Set(ref _enabledList, value);
        }
    }

    public CheckboxViewModel[] CheckboxContext
    {
        get
        {
            return _checkboxContext;
        }
        set
        {
            Set(ref _checkboxContext, value);
        }
    }

    public bool IsEnabledProperty
    {
        get
        {
            return _isEnabledProperty;
        }
        set
        {
            Set(ref _isEnabledProperty, value);
        }
    }

    /// <summary>
    /// Checkbox captions: the four condition labels in the same order as the arrays, then the reset
    /// and the receiver close-all labels.
    /// </summary>
    public class Checkboxes : LocalizationNode
    {
        public static LocalizationItem Checkbox_EquityValue = new("The Equity level is less than", nameof(Checkbox_EquityValue));

        public static LocalizationItem Checkbox_EquityPercent = new("The Equity percent is less than", nameof(Checkbox_EquityPercent));

        public static LocalizationItem Checkbox_DrawdownValue = new("The Drawdown value is bigger than", nameof(Checkbox_DrawdownValue));

        public static LocalizationItem Checkbox_DrawdownPercent = new("The Drawdown percent is higher than", nameof(Checkbox_DrawdownPercent));

        public static LocalizationItem Checkbox_DrawdownReset = new("Use daily drawdown reset at", nameof(Checkbox_DrawdownReset));

        public static LocalizationItem Checkbox_Receiver = new("Close all orders if one of the conditions above is met", nameof(Checkbox_Receiver));
    }
}
