/*
 * Emergency stop roles: Receiver is 0 and Source is 1, by declaration order.
 */
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.UseEmergencyStop;

public enum UseEmergencyStopMode
{
    Receiver,
    Source,
}
