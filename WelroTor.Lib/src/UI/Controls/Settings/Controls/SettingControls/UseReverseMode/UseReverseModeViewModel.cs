/*
 * View model for the reverse mode setting, filled from BaseReceiverData. The switcher mirrors
 * ReverseMode. Two checkboxes mirror Reverse_SL_TP_InReverseMode and UseSpreadsInReverseMode.
 * OpenModalCommand opens the WhatIsReverseMode explanation window.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Windows.Modal;
using Common.Localization;
using System.Collections.Generic;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.UseReverseMode
{
    public class UseReverseModeViewModel : BaseViewModel, ILocalizationNode
    {
        private RelayCommand _openModalCommand = null;

        #region Members

        private SettingSwitcherViewModel _switcherProperty;
        private List<CheckboxViewModel> _checkboxCollectionProperty;

        #endregion


        #region Init

        public UseReverseModeViewModel(BaseReceiverData data)
        {
            SwitcherProperty = new SettingSwitcherViewModel(data.ReverseMode);

            // The order is fixed: index 0 holds the stop loss and take profit flag labelled
            // Checkbox_0, and index 1 holds the spreads flag labelled Checkbox_1. Code that reads
            // the collection by index depends on this order.
            CheckboxCollection = new List<CheckboxViewModel>()
            {
                new CheckboxViewModel()
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_0,
                    IsCheckedProperty = data.Reverse_SL_TP_InReverseMode
                },
                new CheckboxViewModel()
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_1,
                    IsCheckedProperty = data.UseSpreadsInReverseMode
                }
            };
        }

        #endregion

        #region Commands

        public RelayCommand OpenModalCommand =>
            _openModalCommand ??= new RelayCommand((object _) =>
            {
                // Opens the window with ModalWindow.Show and reads no result, unlike the
                // ShowDialog calls that gate the other settings.
                ModalWindow.Show(new WhatIsReverseMode.WhatIsReverseMode());
            });

        #endregion

        #region Members

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }
        public List<CheckboxViewModel> CheckboxCollection
        {
            get => _checkboxCollectionProperty;
            set => Set(ref _checkboxCollectionProperty, value);
        }

        #endregion

        /// <summary>
        /// Nested localization node that holds the two checkbox labels used by the constructor.
        /// </summary>
        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_0 = new LocalizationItem("Reverse Stop Loss and Take Profit", nameof(Checkbox_0));
            public static LocalizationItem Checkbox_1 = new LocalizationItem("Consider spreads in Reverse Mode for pending orders", nameof(Checkbox_1));
        }
    }
}
