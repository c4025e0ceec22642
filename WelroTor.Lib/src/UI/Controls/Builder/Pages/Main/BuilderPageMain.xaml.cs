/*
 * Builds the main page of a builder form for one trading platform. The constructor gives each page
 * its own view model and fixes the platform. Chained With... calls then add controls that suit
 * that platform and register their models in the view model's Settings or Services. Those calls
 * throw NotSupportedException for platforms they don't handle. Nested localization nodes hold the
 * English text and keys for the copying choices and help tips.
 */
#undef LOCALIZATION

using Common.Dependency;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.AccountName;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Controls.TemplateSupport;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Builder.Pages.Main
{
    public partial class BuilderPageMain : UserControl, ILocalizationNode
    {
        /// <summary>
        /// Set only in the constructor, so every With... call in a chain switches on the same
        /// platform.
        /// </summary>
        public readonly PlatformType TargetPlatform;

        /// <summary>
        /// Uses "as", so this is null if DataContext is later replaced by something that is not a
        /// BuilderPageMainViewModel.
        /// </summary>
        public BuilderPageMainViewModel Context =>
              DataContext as BuilderPageMainViewModel;

        public BuilderPageMain(PlatformType targetPlatform)
        {
            InitializeComponent();
            // InitializeComponent runs first so the named panels exist before any With... call
            // uses them.
            DataContext = new BuilderPageMainViewModel();
            TargetPlatform = targetPlatform;
        }

        public void MainPanelInsert(UIElement element)
        {
            // Inserts before the last child so that child stays at the end. With three children,
            // the new element goes to index 2, ahead of the old last one. An empty panel gives
            // index -1, which Insert rejects with ArgumentOutOfRangeException.
            MainPanel.Children.Insert(MainPanel.Children.Count - 1, element);
        }

        /// <summary>
        /// Builder step that returns this so calls can chain; only MetaTrader and CTrader are
        /// accepted, and any other platform throws NotSupportedException.
        /// </summary>
        public BuilderPageMain WithAccountName()
        {
            switch (TargetPlatform)
            {
                case PlatformType.MetaTrader:
                case PlatformType.CTrader:
                    var accountName = new AccountName.AccountName();
                    MainPanelInsert(accountName);
                    // Saved with the page, so the name typed (or set by an input) reaches the data.
                    Context.Settings.Add(accountName);
                    break;

                default:
                    throw new NotSupportedException($"{nameof(WithAccountName)} : {TargetPlatform}");
            }

            return this;
        }

        /// <summary>
        /// Only MetaTrader gets the copying-settings choice; CTrader is listed with default so that
        /// it also throws NotSupportedException.
        /// </summary>
        public BuilderPageMain WithRadioButtonTemplate()
        {
            switch (TargetPlatform)
            {
                case PlatformType.MetaTrader:
                    // The resolved service is both registered in the view model and set as the
                    // control's DataContext, so both work on the same object.
                    var templateSupportService = Host.GetService<TemplateSupportService>();
                    Context.Services.Add(templateSupportService);
                    // Appended with Add to a separate panel, unlike MainPanelInsert, which keeps
                    // MainPanel's last child in place.
                    RadioButtonPanel.Children.Add(new TemplateSupport() { DataContext = templateSupportService });
                    break;

                case PlatformType.CTrader:
                default:
                    throw new NotSupportedException($"{nameof(WithRadioButtonTemplate)} : {TargetPlatform}");
            }

            return this;
        }

        /// <summary>
        /// Each item pairs English text with a key. "DefaultCopying" is used as a key here and in
        /// HelpQuestions, so the enclosing node tells the two apart.
        /// </summary>
        public class RadioButtonNode : LocalizationNode
        {
            public static LocalizationItem Title = new LocalizationItem(
      /*en*/"Copying settings:",

      /*key*/"Title");

            public static LocalizationItem DefaultCopying = new LocalizationItem(
      /*en*/"Use all default copying",

      /*key*/"DefaultCopying");

            public static LocalizationItem Custom = new LocalizationItem(
      /*en*/"Configure custom copying setting\n(Lot management, filters, SL/TP management, etc..)",

      /*key*/"Custom");

            /// <summary>
            /// Full and Short are two wordings of the same load-from-another-account option.
            /// </summary>
            public class Copying : LocalizationNode
            {
                public static LocalizationItem Full = new LocalizationItem(
    /*en*/"Load copying settings from another account",

    /*key*/"Full");

                public static LocalizationItem Short = new LocalizationItem(
      /*en*/"Load copying settings from:",

      /*key*/"Short");
            }
        }

        public class HelpQuestions : LocalizationNode
        {
            public static LocalizationItem DefaultCopying = new LocalizationItem(
      /*en*/"If you choose this parameter, you will get the most frequently used settings sufficient for a normal copying process.",

      /*key*/"DefaultCopying");

            public static LocalizationItem LoadAnother = new LocalizationItem(
      /*en*/"If you choose this parameter, you will need to select the name of the trading platform from a drop-down menu. All the settings will be copied from this terminal into the new item.",

      /*key*/"LoadAnother");
        }
    }
}
