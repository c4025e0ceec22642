/*
 * Shows the update offer in a window. The constructor loads the XAML, hooks localization and
 * builds an UpdateWindowViewModel from the version, priority and description. The view model then
 * drives every button and the progress display. The static LocalizationItem fields hold default
 * English texts keyed by their own names.
 */
using System;
using System.Windows;
using Common.Dependency;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Commands;
using WelroTor.Lib.UI.Commands.Base;

namespace Updater.Lib.UI.Windows.Update
{
    public partial class UpdateWindow : Window, ILocalizationNode
    {
        /// <summary>
        /// Subscribes after InitializeComponent has created the XAML merged dictionaries. The
        /// Closed handler unsubscribes them, so a closed window no longer takes part in
        /// localization.
        /// </summary>
        public void InitLocalization()
        {
            LocalizationResource.Subscribe(Resources.MergedDictionaries);
            Closed += (s, e) => LocalizationResource.Unsubscribe(Resources.MergedDictionaries);
        }

        public static LocalizationItem TitleText = new LocalizationItem("Update available", nameof(TitleText));
        public static LocalizationItem NewRelease = new LocalizationItem("New Release", nameof(NewRelease));
        public static LocalizationItem Priority = new LocalizationItem("Priority:", nameof(Priority));
        public static LocalizationItem Version = new LocalizationItem("Version:", nameof(Version));

        /// <summary>
        /// Groups the button captions under their own localization node.
        /// </summary>
        public class Buttons : LocalizationNode
        {
            public static LocalizationItem DontShowAgain = new LocalizationItem("Don’t show again", nameof(DontShowAgain));
            public static LocalizationItem Close = new LocalizationItem("Close", nameof(Close));
            public static LocalizationItem Install = new LocalizationItem("Install", nameof(Install));
            public static LocalizationItem Cancel = new LocalizationItem("Cancel", nameof(Cancel));
        }

        /// <summary>
        /// Returns null if DataContext has been replaced by something other than the view model.
        /// </summary>
        public UpdateWindowViewModel Context => DataContext as UpdateWindowViewModel;

        public UpdateWindow(FileVersion ver, UpdatePriority priority, string description)
        {
            InitializeComponent();
            InitLocalization();
            DataContext = new UpdateWindowViewModel(ver, priority, description);
        }
    }
}
