using System;
using WelroTor.Lib.UI;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.OrdersClosedTimer;
/// <summary>
/// Shows a seconds value as minutes for editing.
/// </summary>
public class OrdersClosedTimerViewModel : BaseViewModel
{
    private double _valueInMinutes;

    public OrdersClosedTimerViewModel(int seconds)
    {
        // Leftover seconds are kept as a fraction of a minute: 90 seconds shows as 1.5 minutes.
        ValueInMinutes = seconds / 60.0;
    }

    public int GetValueInSeconds()
    {
        // Rounded to the nearest second, so a stored value such as 123 seconds (2.05 minutes)
        // comes back unchanged.
        return (int)Math.Round(ValueInMinutes * 60);
    }

    public double ValueInMinutes
    {
        get
        {
            return _valueInMinutes;
        }
        set
        {
            Set(ref _valueInMinutes, value);
        }
    }
}
