using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomSounds;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.EventSounds
{
    /// <summary>
    /// Event sounds tab, only for MetaTrader (listed for MT4 receivers, as the sound paths take only
    /// MT4); every other platform gets the error content.
    /// </summary>
    public class EventSounds : BaseTab, ILocalizationNode
    {
        // static

        public static LocalizationItem TabButtonText
        {
            get
            {
                return Title;
            }
        }
        public static ImageSource TabButtonIcon { get; protected set; }

        public static LocalizationItem Title = new("Event sounds", "Title");

        static EventSounds()
        {
            TabButtonIcon = GetIcon("IconSettingsSounds");

        }

        /// <summary>
        /// Tab tags first, then view model tags for MetaTrader or error entries for any other
        /// platform.
        /// </summary>
        public static List<SearchItem> GetTags(Types types)
        {
            var tags = GetTags(types.Tab);

            switch (types.Platform)
            {
                case PlatformType.MetaTrader:
                    tags.AddRange(EventSoundsViewModel.GetTags(types.Tab, types.Expert));
                    break;
                default:
                    tags.AddRange(ErrorPlatform(MethodBase.GetCurrentMethod()?.DeclaringType?.ToString(), types.Platform));
                    break;
            }

            return tags;
        }



        // entity

        public EventSoundsViewModel Context
        {
            get { return DataContext as EventSoundsViewModel; }
        }

        public EventSounds(TerminalViewModel terminal)
        {
            switch (terminal.Platform)
            {
                case PlatformType.MetaTrader:
                    DataContext = new EventSoundsViewModel(terminal);
                    break;
                default:
                    DataContext = ErrorPlatform(MethodBase.GetCurrentMethod()?.DeclaringType?.ToString(), terminal.Platform);
                    break;
            }

            // On a platform other than MetaTrader Context is null, because the error content is
            // not an EventSoundsViewModel, and the error is shown without a title.
            if (Context != null)
                Context.TitleProperty = Title;
        }

    }

}
