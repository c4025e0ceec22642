/*
 * Holds the slippage as a double for editing; it starts from the stored int and Slippage.Save
 * casts it back to int.
 */
using WelroTor.Lib.UI;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.Slippage;
public class SlippageViewModel : BaseViewModel
{
    private double _numericValue;

    public SlippageViewModel(int value)
    {
        NumericValue = value;
    }

    public double NumericValue
    {
        get
        {
            return _numericValue;
        }
        set
        {
            Set(ref _numericValue, value);
        }
    }
}
