/*
 * Edits how long until orders are closed: the stored value is ReceiverData.OrderCloseInSeconds,
 * but the OrdersClosedTimerViewModel set as DataContext exposes it in minutes, and Save converts
 * back with GetValueInSeconds before writing to the ReceiverData found for the terminal. Label and
 * Numeric are the localized captions.
 */
using System.Collections.Generic;
using System.Reflection;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.OrdersClosedTimer;
/// <summary>
///     Логика взаимодействия для OrdersClosedTimer.xaml
/// </summary>
public partial class OrdersClosedTimer : ILocalizationNode, ISettingControl
{
    public static LocalizationItem Label = new("Orders will be closed in:", nameof(Label));

    public static LocalizationItem Numeric = new("Minutes:", nameof(Numeric));

    public OrdersClosedTimer(ReceiverData data)
    {
        InitializeComponent();
        // Seconds go in here and come back out of GetValueInSeconds in Save, so the view model
        // alone owns the minutes conversion.
        DataContext = new OrdersClosedTimerViewModel(data.OrderCloseInSeconds);
    }

    public OrdersClosedTimerViewModel Context
    {
        get
        {
            return DataContext as OrdersClosedTimerViewModel;
        }
    }

    public static List<SearchItem> GetTags(RoleType c = default(RoleType))
    {
        return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);
    }

    public bool Save(ITerminalViewModel terminal)
    {
        Helpers.GetData<ReceiverData>(terminal).OrderCloseInSeconds = Context.GetValueInSeconds();
        return true;
    }
}
