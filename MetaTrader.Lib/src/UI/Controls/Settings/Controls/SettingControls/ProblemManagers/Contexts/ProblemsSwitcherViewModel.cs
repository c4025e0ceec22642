using System;
using Common.Localization;
using WelroTor.Lib.UI;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers.Contexts
{
    /// <summary>
    /// An On/Off switch with a third state (null: neither) for a mixed set of managers. Checking a
    /// state (true) selects it; the handler is called only when the state changes.
    /// </summary>
    public class ProblemsSwitcherViewModel : BaseViewModel, ILocalizationNode
    {
        public static LocalizationItem On = new LocalizationItem("On", "On");
        public static LocalizationItem Off = new LocalizationItem("Off", "Off");

        private readonly Action<bool?> _handler;
        private bool? _state;

        public ProblemsSwitcherViewModel(bool? state, Action<bool?> handler)
        {
            _state = state;
            _handler = handler;
        }

        public bool IsOnChecked
        {
            get => _state == true;
            set { if (value) SetState(true); }
        }

        public bool IsOffChecked
        {
            get => _state == false;
            set { if (value) SetState(false); }
        }

        public bool IsNotChecked
        {
            get => _state == null;
            set { if (value) SetState(null); }
        }

        private void SetState(bool? state)
        {
            if (!Set(ref _state, state, nameof(IsOnChecked))) return;
            OnPropertyChanged(nameof(IsOffChecked));
            OnPropertyChanged(nameof(IsNotChecked));
            _handler?.Invoke(state);
        }
    }
}
