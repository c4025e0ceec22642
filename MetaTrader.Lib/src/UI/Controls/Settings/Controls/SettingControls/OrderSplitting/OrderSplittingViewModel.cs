/*
 * Wraps the order-splitting flag in a SettingSwitcherViewModel created once in the constructor;
 * OrderSplitting.Save reads the user's choice back through SwitcherProperty.IsOnChecked.
 */
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.OrderSplitting;
public class OrderSplittingViewModel : BaseViewModel
{
    private SettingSwitcherViewModel _switcherProperty;

    public OrderSplittingViewModel(bool isOn)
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
