/*
 * Binds the receiver's order-splitting flag to an on/off switch: the constructor wraps
 * ReceiverData.IsEnabledSplitOrders in an OrderSplittingViewModel used as DataContext, and Save
 * copies the switch state back onto the ReceiverData found for the terminal.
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

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.OrderSplitting;
/// <summary>
///     Логика взаимодействия для OrderSplitting.xaml
/// </summary>
public partial class OrderSplitting : ISettingControl
{
    public static LocalizationItem Label = new("Allow orders splitting", nameof(Label));

    public OrderSplitting(ReceiverData data)
    {
        InitializeComponent();
        DataContext = new OrderSplittingViewModel(data.IsEnabledSplitOrders);
    }

    public OrderSplittingViewModel Context
    {
        get
        {
            // The as-cast yields null if DataContext no longer holds the view model set by the
            // constructor, and Save would then throw.
            return DataContext as OrderSplittingViewModel;
        }
    }

    public static List<SearchItem> GetTags(RoleType c = default(RoleType))
    {
        return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);
    }

    public bool Save(ITerminalViewModel terminal)
    {
        Helpers.GetData<ReceiverData>(terminal).IsEnabledSplitOrders = Context.SwitcherProperty.IsOnChecked;
        // Always reports success.
        return true;
    }
}
