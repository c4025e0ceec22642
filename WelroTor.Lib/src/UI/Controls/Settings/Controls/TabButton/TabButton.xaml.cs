using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.TabButton
{
    /// <summary>
    /// The button of one settings tab. Creating it creates the tab (load); every State change is
    /// passed to the tab, and becoming Active tells the window (click), which deactivates the others.
    /// </summary>
    public partial class TabButton : UserControl
    {
        private readonly Action<TabButtonState> _stateChanged;
        private readonly Action<TabButton> _click;
        private readonly Func<TabButton, bool> _canClick;
        private TabButtonState _state;

        public Type TabType { get; }

        /// <summary>
        /// The search texts of the tab (its static GetTags(Types)).
        /// </summary>
        public List<SearchItem> TabTags { get; }

        public string Text { get; }

        public ImageSource Icon { get; }

        public TabButton(Types types, Func<Type, Action<TabButtonState>> load, Action<TabButton> click, Func<TabButton, bool> canClick)
        {
            InitializeComponent();
            TabType = types.Tab;
            _click = click;
            _canClick = canClick;
            TabTags = Helpers.GetTagsByType(types.Tab, new object[] { types });
            Text = types.Tab.GetProperty("TabButtonText")?.GetValue(null)?.ToString();
            Icon = types.Tab.GetProperty("TabButtonIcon")?.GetValue(null) as ImageSource;
            DataContext = this;
            _stateChanged = load(types.Tab);
            _stateChanged(State);
        }

        public TabButtonState State
        {
            get => _state;
            set
            {
                _state = value;
                FontWeight = value == TabButtonState.Active ? FontWeights.Bold : FontWeights.Normal;
                _stateChanged?.Invoke(value);
                if (value == TabButtonState.Active)
                    _click(this);
            }
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (_canClick(this))
                State = TabButtonState.Active;
        }
    }
}
