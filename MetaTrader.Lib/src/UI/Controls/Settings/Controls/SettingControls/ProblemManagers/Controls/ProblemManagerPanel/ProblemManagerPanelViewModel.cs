/*
 * Holds what one problem manager's panel shows and edits. The constructor reads the manager once,
 * copying its type, name and message, and wraps the initial on and auto-fix flags in child view
 * models. Only the on/off switcher is given the caller's callback, so toggling it reports back to
 * the owner, while the checkbox and timer just hold their values.
 */
using System;
using System.Linq;
using System.Windows;
using Common.Constants;
using Common.Dependency.MtProblems;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.SettingSwitcher;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers.Controls.ProblemManagerPanel
{
    /// <summary>
    /// Manage one problem manager settings. This contains properties: state, auto correction enabled and round timer step.
    /// </summary>
    public class ProblemManagerPanelViewModel : BaseViewModel
    {
        private string _label;
        private LocalizationItem _labelInfo;
        private string _error;
        private SettingSwitcherViewModel _onOffContext;
        private CheckboxViewModel _autoFixContext;
        private double _timerValue;
        /// <summary>
        /// Starts as Visible, the enum's default, until the owner collapses it for the last panel.
        /// </summary>
        private Visibility _separatorVisibility;

        /// <summary>
        /// Plain auto-property, not routed through Set like the other properties.
        /// </summary>
        public ProblemManagerType Type { get; set; }

        public ProblemManagerPanelViewModel(
            IProblemManager manager,
            bool isOn,
            bool isAutofix,
            double timerStep,
            Action<bool> changer)
        {
            Type = manager.Type;
            Label = manager.Name;
            // Looks up items by the manager's runtime type and takes the first one named "Info";
            // LabelInfo is null when there is none.
            LabelInfo = LocalizationNode.GetItems(manager.GetType())
                .FirstOrDefault(item => item.Name == "Info");
            Error = manager.Message;
            // The switcher starts from isOn, and changer is the owner's callback for later
            // switches.
            OnOffContext = new SettingSwitcherViewModel(isOn, changer);
            // The initial auto-fix flag is only stored in the checkbox; no callback is attached
            // here.
            AutoFixContext = new CheckboxViewModel { CheckboxTextProperty = ProblemManagers.AutoFixCheckboxText, IsCheckedProperty = isAutofix };
            TimerValue = timerStep;
        }

        public string Label
        {
            get => _label;
            set { Set(ref _label, value); }
        }

        public LocalizationItem LabelInfo
        {
            get => _labelInfo;
            set { Set(ref _labelInfo, value); }
        }

        public string Error
        {
            get => _error;
            set { Set(ref _error, value); }
        }

        public SettingSwitcherViewModel OnOffContext
        {
            get => _onOffContext;
            set { Set(ref _onOffContext, value); }
        }
        public CheckboxViewModel AutoFixContext
        {
            get => _autoFixContext;
            set { Set(ref _autoFixContext, value); }
        }

        public double TimerValue
        {
            get => _timerValue;
            set { Set(ref _timerValue, value); }
        }

        public Visibility SeparatorVisibility
        {
            get => _separatorVisibility;
            set { Set(ref _separatorVisibility, value); }
        }
    }
}
