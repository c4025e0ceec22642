/*
 * Supplies the MT4 default file names, relative to the terminal's Sounds folder, that
 * CustomSoundsViewModel puts first in each event's list.
 */
using Common.Localization;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomSounds
{
    public class MtDefaultEventSoundPaths : DefaultEventSoundPaths, ILocalizationNode
    {
        public override string Open => "connect.wav";
        public override string Modify => "alert.wav";
        public override string OpenPending => "wait.wav";
        public override string Close => "disconnect.wav";
    }
}
