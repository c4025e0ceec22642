/*
 * Init picks the tab list by the terminal's role, lets the terminal's view model replace it
 * through SettingTabs, and hands the result to a new SettingsWindowViewModel. Preset then titles
 * the modal with the terminal's name and applies the settings style, so Init must run before
 * Preset.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Dependency.Settings;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.AdvancedSettings;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.Comments;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.PriceAdjustments;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.ReverseMode;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.StopLossTakeProfit;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;

namespace WelroTor.Lib.UI.Controls.Settings
{
    /// <summary>
    /// The settings window of one terminal (shown in a ModalWindow): its tabs, search and
    /// templates; Save writes every setting into the terminal's data.
    /// </summary>
    public partial class SettingsWindow : UserControl, ISettingsWindow, IModalControl, ILocalizationNode
    {
        /// <summary>
        /// The second argument is the localization key; nameof keeps it equal to the field name.
        /// </summary>
        public static LocalizationItem Title = new("Settings", nameof(Title));
        public static LocalizationItem Templates = new("Templates", nameof(Templates));
        public static LocalizationItem ButtonSave = new("Save", nameof(ButtonSave));
        public static LocalizationItem ButtonCancel = new("Cancel", nameof(ButtonCancel));

        /// <summary>
        /// The tabs of a source; receivers also get the receiver-only tabs.
        /// </summary>
        private static readonly List<Type> SourceTabs = new()
        {
            typeof(GeneralSettings), typeof(LotRisk), typeof(FilteringOrders), typeof(Comments), typeof(AdvancedSettings)
        };

        /// <summary>
        /// Copies SourceTabs and appends three types, so a receiver gets General, LotRisk,
        /// FilteringOrders, Comments, AdvancedSettings, PriceAdjustments, ReverseMode,
        /// StopLossTakeProfit in that order. Static initializers run in text order, so SourceTabs
        /// must stay declared above this field or the copy gets null and throws.
        /// </summary>
        private static readonly List<Type> ReceiverTabs = new(SourceTabs)
        {
            typeof(PriceAdjustments), typeof(ReverseMode), typeof(StopLossTakeProfit)
        };

        public SettingsWindowViewModel Context => DataContext as SettingsWindowViewModel;

        public SettingsWindow() => InitializeComponent();

        public void Init(ITerminalViewModel terminal)
        {
            DataContext = new SettingsWindowViewModel(terminal);
            // The cast throws unless terminal derives from this library's TerminalViewModel; a
            // None role gets SourceTabs, and the base SettingTabs returns the shared static list
            // itself.
            Context.Init(((Terminal.TerminalViewModel)terminal).SettingTabs(terminal.Type == RoleType.Receiver ? ReceiverTabs : SourceTabs));
        }

        public void Preset(ModalWindow modal, UserControl control)
        {
            // With the English text and a terminal named Main, this reads "Settings: Main";
            // Context is null until Init has run.
            modal.Title = $"{(string)Title}: {Context.Terminal.Name}";
            SettingsPreset.SetStyle(modal);
        }
    }
}
