/*
 * Lot sizing modes with explicit values; None is -1, so 0 means Multiply, not unset.
 */
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomLotSize;

public enum CustomLotSizeTypes
{
    None = -1,
    Multiply = 0,
    Proportional = 1,
    ProportionalBalance = 2,
    Always = 3,
    Maximum = 4,
    RiskBalance = 5,
}
