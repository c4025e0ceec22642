/*
 * Shows a settings panel with a localized warning that these settings should not be changed. The
 * control builds its own view model on creation, and the view model starts with one collapsed
 * warning item in Messages.
 */
using System.Collections.Generic;
using System.Windows;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.WarningPanel;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AdvancedSettingsInfo
{
    public partial class AdvancedSettingsInfo : ILocalizationNode
    {
        public class Warning : LocalizationNode
        {
            public static LocalizationItem Message_0 = new("It is not recommended to change these settings.", nameof(Message_0));
        }

        #region Init
        /// <summary>
        /// Only this control type supplies tags. The view model holds no localized strings of its
        /// own.
        /// </summary>
        public new static List<SearchItem> GetTags(RoleType a = default)
        {
            return Helpers.ParseTags(new[]
            {
                System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType,
            });
        }

        /// <summary>
        /// Returns null if DataContext is anything other than this view model.
        /// </summary>
        public AdvancedSettingsInfoViewModel Context => DataContext as AdvancedSettingsInfoViewModel;

        public AdvancedSettingsInfo()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so XAML bindings resolve against this new view
            // model.
            DataContext = new AdvancedSettingsInfoViewModel();
        }
        #endregion
    }

    public class AdvancedSettingsInfoViewModel : BaseViewModel
    {
        private List<InfoItem> _messages;

        public AdvancedSettingsInfoViewModel()
        {
            // The single warning is created with Visibility.Collapsed, so it starts hidden.
            Messages = new List<InfoItem>
            {
                new InfoItem(AdvancedSettingsInfo.Warning.Message_0, Visibility.Collapsed),
            };
        }

        /// <summary>
        /// This is a plain List, so adding or removing items raises no collection-change notice.
        /// Only assigning a new list through the setter can refresh bindings.
        /// </summary>
        public List<InfoItem> Messages
        {
            get => _messages;
            set => Set(ref _messages, value);
        }
    }
}
