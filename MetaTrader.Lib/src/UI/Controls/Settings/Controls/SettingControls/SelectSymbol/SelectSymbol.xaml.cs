/*
 * Binds the receiver's SelectSymbolInMarket flag to an on/off switch: the constructor seeds a
 * SelectSymbolViewModel as DataContext from the stored flag, and Save writes the switch's
 * IsOnChecked back to the ReceiverData that Helpers.GetData returns for the terminal.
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

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.SelectSymbol;
/// <summary>
///     Логика взаимодействия для SelectSymbol.xaml
/// </summary>
public partial class SelectSymbol : ISettingControl
{
    public static LocalizationItem Label = new("Select a symbol in the market watch", nameof(Label));

    public SelectSymbol(ReceiverData data)
    {
        InitializeComponent();
        DataContext = new SelectSymbolViewModel(data.SelectSymbolInMarket);
    }

    public SelectSymbolViewModel Context
    {
        get
        {
            return DataContext as SelectSymbolViewModel;
        }
    }

    public static List<SearchItem> GetTags(RoleType c = default(RoleType))
    {
        // Passes this class's own type, found by reflection at run time, to Helpers.ParseTags to
        // build the search items.
        return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);
    }

    public bool Save(ITerminalViewModel terminal)
    {
        Helpers.GetData<ReceiverData>(terminal).SelectSymbolInMarket = Context.SwitcherProperty.IsOnChecked;
        // Always returns true.
        return true;
    }
}
