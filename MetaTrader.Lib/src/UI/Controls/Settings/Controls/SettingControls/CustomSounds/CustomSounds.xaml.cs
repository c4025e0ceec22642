/*
 * Hosts the sound-settings view, builds its CustomSoundsViewModel from the receiver data, and
 * writes the user's choices back in Save. Save treats the first switcher as the master play-sounds
 * toggle: when it is off, DoNotPlayAnySounds is set and the four event sounds are cleared to empty
 * strings; when it is on, the four selections are copied across. SoundContexts indices 0 to 3 must
 * stay in the view model's order of open, modify, open pending, close.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomSounds
{
    public partial class CustomSounds : UserControl, ILocalizationNode, ISettingControl
    {
        public static List<SearchItem> GetTags(RoleType type = RoleType.None) =>
            Helpers.ParseTags(typeof(CustomSounds), typeof(CustomSoundsViewModel));

        public CustomSoundsViewModel Context => this.DataContext as CustomSoundsViewModel;

        public CustomSounds(BaseReceiverData data)
        {
            this.InitializeComponent();

            this.DataContext = new CustomSoundsViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            BaseReceiverData data = Helpers.GetData<BaseReceiverData>(terminal);
            // Only the master switcher is read here; the default/custom switcher already acts on
            // the selections themselves.
            bool enabled = Context.SwitcherContexts[0].IsOnChecked;

            data.DoNotPlayAnySounds = !enabled;
            data.OpenOrderSound = enabled ? Context.SoundContexts[0].SelectedItem : string.Empty;
            data.ModifyOrderSound = enabled ? Context.SoundContexts[1].SelectedItem : string.Empty;
            data.OpenPendingOrderSound = enabled ? Context.SoundContexts[2].SelectedItem : string.Empty;
            data.CloseOrderSound = enabled ? Context.SoundContexts[3].SelectedItem : string.Empty;

            return true;
        }

        public static LocalizationItem Label = new LocalizationItem("Play sounds on events", nameof(Label));
        public static LocalizationItem ConfigLabel = new LocalizationItem("Configuration", nameof(ConfigLabel));
        public static LocalizationItem Info = new LocalizationItem("Sound files should be placed into ‘Sounds’ folder of trading terminal", nameof(Info));
    }
}
