using System;

namespace WelroTor.Lib.UI.Controls.SettingSwitcher
{
    /// <summary>
    /// An On/Off switch. Each assignment of IsOnChecked (from the view or from code) calls the
    /// handler, even with an unchanged value; the constructor's value does not.
    /// </summary>
    public class SettingSwitcherViewModel : BaseViewModel
    {
        private readonly Action<bool> _onChanged;
        private bool _isOnChecked;
        private string _onText = SettingSwitcher.On;
        private string _offText = SettingSwitcher.Off;

        public SettingSwitcherViewModel(bool isOn, Action<bool> onChanged = null)
        {
            _isOnChecked = isOn;
            _onChanged = onChanged;
        }

        public bool IsOnChecked
        {
            get => _isOnChecked;
            set
            {
                Set(ref _isOnChecked, value);
                OnPropertyChanged(nameof(IsOffChecked));
                _onChanged?.Invoke(value);
            }
        }

        public bool IsOffChecked
        {
            get => !IsOnChecked;
            set => IsOnChecked = !value;
        }

        public string OnText
        {
            get => _onText;
            set => Set(ref _onText, value);
        }

        public string OffText
        {
            get => _offText;
            set => Set(ref _offText, value);
        }
    }
}
