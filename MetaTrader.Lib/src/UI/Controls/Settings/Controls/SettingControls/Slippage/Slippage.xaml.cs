/*
 * Edits the receiver's slippage in pips: the constructor puts ReceiverData.Slippage into a
 * SlippageViewModel used as DataContext, and Save writes the edited number back to the
 * ReceiverData for the terminal. Label and Numeric are the localized captions.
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

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.Slippage;
/// <summary>
///     Логика взаимодействия для Slippage.xaml
/// </summary>
public partial class Slippage : ILocalizationNode, ISettingControl
{
    public static LocalizationItem Label = new("Slippage:", nameof(Label));
    public static LocalizationItem Numeric = new("Pips:", nameof(Numeric));

    public Slippage(ReceiverData data)
    {
        InitializeComponent();
        DataContext = new SlippageViewModel(data.Slippage);
    }

    public SlippageViewModel Context
    {
        get
        {
            return DataContext as SlippageViewModel;
        }
    }

    public static List<SearchItem> GetTags(RoleType c = default(RoleType))
    {
        return Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);
    }

    public bool Save(ITerminalViewModel terminal)
    {
        // The view model keeps a double, and the int cast truncates toward zero, so 2.9 is stored
        // as 2 and -2.9 as -2.
        Helpers.GetData<ReceiverData>(terminal).Slippage = (int)Context.NumericValue;
        return true;
    }
}
