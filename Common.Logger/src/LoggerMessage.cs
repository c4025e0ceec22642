/*
 * Holds a message text and level and renders it with a per-level indent and marker; also defines
 * the level flags and the tags that Logger filters on and uses as prefixes.
 */
namespace Common.Logger
{
    public class LoggerMessage
    {
        public readonly string Text;
        public readonly LoggerLevel Level;

        public LoggerMessage(string text, LoggerLevel level = LoggerLevel.None)
        {
            Text = text;
            Level = level;
        }

        /// <summary>
        /// Only an exact single level matches an arm; a combined value such as Info | Error, or
        /// None, falls to the two-space default. Example: Warning with text "x" gives "    [W] x".
        /// </summary>
        public override string ToString()
        {
            return Level switch
            {
                LoggerLevel.Info => "    " + Text,
                LoggerLevel.Warning => "    [W] " + Text,
                LoggerLevel.Error => "    [E] " + Text,
                LoggerLevel.Fatal => "    [FATAL] " + Text,
                LoggerLevel.Exception => "      " + Text,
                _ => "  " + Text
            };
        }
    }

    [System.Flags]
    public enum LoggerLevel
    {
        /// <summary>
        /// Each level is its own power of two so that levels combine into one mask; None is 1
        /// rather than 0 because Enum.HasFlag with a zero value always returns true.
        /// </summary>
        None = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        Fatal = 16,
        Exception = 32
    }

    public enum LoggerTag
    {
        Logger,
        GlobalError,
        Exit,

        PB_Main,
        PB_Adjusting,
        PB_Building,

        Updater,

        FC_Main,
        FC_Loading,
        FC_Registration,
        FC_Update,
        FC_Builder,
        FC_Modal,
        FC_Trial,
        FC_OpenManual,
        FC_Error,
        FC_StartProcess,
        FC_Process,

        MT_StartTerminal,
        MT_StopTerminal,
        MT_Utils,
        MT_Installation,
        MT_UpdateSettings,
        MT_AutoTradingProblems,
        MT_ChartEaProblems,
        MT_EaVersionProblems,
        MT_SettingsProblems,
        MT_Error,

        CT_Start,
        CT_Stop,
        CT_Error,
        CT_Received,
        CT_WebAuthorize,
        CT_Event,
        CT_RefreshToken,
        CT_DEBUG,
        CT_Filtering,
        CT_Modifying,
        CT_Task,
        CT_Connection
    }
}
