/*
 * Defines the problem-management settings tab, which shows its view model on MetaTrader and the
 * platform error content on any other platform. The nested Title class replaces the inherited
 * Title with a long heading for the tab and a short label for its button. GetTags and the
 * constructor branch on the platform in the same way, so search results and the displayed content
 * stay in step.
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
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.Problems
{
    public class Problems : BaseTab, ILocalizationNode
    {
        /// <summary>
        /// The new modifier hides the inherited Title member, so inside this class Title refers to
        /// these two localized strings.
        /// </summary>
        public new class Title : LocalizationNode
        {
            public static LocalizationItem Long = new("Problem management", "Long");
            public static LocalizationItem Short = new("Problem manager", "Short");
        }


        // static

        public static LocalizationItem TabButtonText
        {
            get
            {
                return Title.Short;
            }
        }
        public static ImageSource TabButtonIcon { get; protected set; }

        static Problems()
        {
            // A static constructor runs once before the class is first used, so TabButtonIcon is
            // set before any button reads it.
            TabButtonIcon = GetIcon("IconSettingsProblems");

        }

        public static List<SearchItem> GetTags(Types types)
        {
            // Tab-level tags come first, followed by either the view model's role tags or the
            // platform error entries.
            var tags = GetTags(types.Tab);

            switch (types.Platform)
            {
                // Both MetaTrader platforms (MT4 and MT5) share one view model.
                case PlatformType.MetaTrader:
                    tags.AddRange(ProblemsViewModel.GetTags(types.Tab, types.Expert));
                    break;
                default:
                    tags.AddRange(ErrorPlatform(MethodBase.GetCurrentMethod()?.DeclaringType?.ToString(), types.Platform));
                    break;
            }

            return tags;
        }



        // entity

        public ProblemsViewModel Context
        {
            get { return DataContext as ProblemsViewModel; }
        }

        public Problems(TerminalViewModel terminal)
        {
            switch (terminal.Platform)
            {
                case PlatformType.MetaTrader:
                    // The view model receives the base TerminalViewModel; ProblemsViewModel casts
                    // it to MtTerminalViewModel for its child control.
                    DataContext = new ProblemsViewModel(terminal);
                    break;
                default:
                    DataContext = ErrorPlatform(MethodBase.GetCurrentMethod()?.DeclaringType?.ToString(), terminal.Platform);
                    break;
            }

            // On a non-MetaTrader platform Context is null here, because the error content is not
            // a ProblemsViewModel, and the error is shown without a title.
            if (Context != null)
                Context.TitleProperty = Title.Long;
        }

    }

}
