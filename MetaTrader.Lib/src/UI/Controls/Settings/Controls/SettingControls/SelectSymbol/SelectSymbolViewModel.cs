/*
 * Holds the switch state for selecting a symbol in the market watch, built once from the stored
 * flag; SelectSymbol.Save reads it back through SwitcherProperty.IsOnChecked.
 */
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.SelectSymbol;

public class SelectSymbolViewModel : BaseViewModel
{
    private SettingSwitcherViewModel _switcherProperty;
    public SelectSymbolViewModel(bool isOn)
    {
        SwitcherProperty = new SettingSwitcherViewModel(isOn);
    }

    public SettingSwitcherViewModel SwitcherProperty
    {
        get
        {
            return _switcherProperty;
        }
        set
        {
            Set(ref _switcherProperty, value);
        }
    }
}
