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
        // Integer division drops leftover seconds: 90 seconds shows as 1 minute and saves back as
        // 60.
        ValueInMinutes = seconds / 60;
    }

    public int GetValueInSeconds()
    {
        // Fractions of a second are cut off, e.g. 0.01 minutes gives 0.
        return (int)(ValueInMinutes * 60);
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
