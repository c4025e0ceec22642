/*
 * Backs the wait-for-better-price control with a fixed list of five warning messages and a
 * SettingSwitcherViewModel built from the initial state and the callback passed in by
 * WaitBetterPrice.
 */
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Controls.WarningPanel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice
{
    public class WaitBetterPriceViewModel : BaseViewModel
    {
        public WaitBetterPriceViewModel(bool isOn, Action<bool> setSwitcher)
        {
            // The first and last messages are Visible and the three middle ones are Hidden; in
            // WPF, Hidden keeps their layout space, unlike Collapsed.
            Messages = new List<InfoItem>
            {
                new InfoItem(WaitBetterPrice.Warning.Message_0, visibilityu: Visibility.Visible),
                new InfoItem(WaitBetterPrice.Warning.Message_1, visibilityu: Visibility.Hidden),
                new InfoItem(WaitBetterPrice.Warning.Message_2, visibilityu: Visibility.Hidden),
                new InfoItem(WaitBetterPrice.Warning.Message_3, visibilityu: Visibility.Hidden),
                new InfoItem(WaitBetterPrice.Warning.Message_4, visibilityu: Visibility.Visible)
            };

            // The callback is passed straight through; WaitBetterPrice uses it to forward switch
            // changes to both child controls.
            SwitcherProperty = new SettingSwitcherViewModel(isOn, setSwitcher);
        }
        
        SettingSwitcherViewModel _switcherProperty;

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        #region Infomessages

        List<InfoItem> _messages;

        public List<InfoItem> Messages
        {
            get => _messages;
            set => Set(ref _messages, value);
        }

        #endregion
    }
}
