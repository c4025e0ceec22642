/*
 * Builds the emergency stop settings tab. Static members supply the tab button text, icon and
 * search tags, and the constructor picks the DataContext by terminal platform. For MetaTrader both
 * the search tags and the shown content come from EmergencyStopViewModel. Any other platform gets
 * the ErrorPlatform entries in both places instead.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CloseAllOrders;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.StopCopying;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.UseEmergencyStop;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.EmergencyStop
{
    /// <summary>
    /// Emergency stop tab, only for MetaTrader (listed for MT4 terminals); other platforms get the
    /// error content.
    /// </summary>
    public class EmergencyStop : BaseTab, ILocalizationNode
    {
        // static

        public static LocalizationItem TabButtonText
        {
            get
            {
                // The same Title item also becomes the view model's title in the constructor, so
                // editing it changes both.
                return Title;
            }
        }
        public static ImageSource TabButtonIcon { get; protected set; }

        public static LocalizationItem Title = new("Emergency stop", "Title");

        static EmergencyStop()
        {
            // The static constructor loads the icon once, before the first static member access or
            // instance creation.
            TabButtonIcon = GetIcon("IconSettingsStop");

        }

        public static List<SearchItem> GetTags(Types types)
        {
            // types.Tab is a Type, so this calls the inherited overload rather than recursing into
            // this method.
            var tags = GetTags(types.Tab);

            switch (types.Platform)
            {
                case PlatformType.MetaTrader:
                    // types.Expert is the role, so receivers also get the close all orders tags.
                    tags.AddRange(EmergencyStopViewModel.GetTags(types.Tab, types.Expert));
                    break;
                default:
                    // The declaring type's full name identifies this tab in the error entries.
                    tags.AddRange(ErrorPlatform(MethodBase.GetCurrentMethod()?.DeclaringType?.ToString(), types.Platform));
                    break;
            }

            return tags;
        }



        // entity

        public EmergencyStopViewModel Context
        {
            // Null whenever DataContext holds the error content.
            get { return DataContext as EmergencyStopViewModel; }
        }

        public EmergencyStop(TerminalViewModel terminal)
        {
            switch (terminal.Platform)
            {
                case PlatformType.MetaTrader:
                    DataContext = new EmergencyStopViewModel(terminal);
                    break;
                default:
                    DataContext = ErrorPlatform(MethodBase.GetCurrentMethod()?.DeclaringType?.ToString(), terminal.Platform);
                    break;
            }

            // On a platform other than MetaTrader Context is null, because the error content is
            // not an EmergencyStopViewModel, and the error is shown without a title.
            if (Context != null)
                Context.TitleProperty = Title;
        }

    }

}
