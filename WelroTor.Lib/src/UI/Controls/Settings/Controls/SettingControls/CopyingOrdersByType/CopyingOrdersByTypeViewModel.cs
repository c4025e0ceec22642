/*
 * Holds the state for the market-orders-by-type setting: a switch, four "do not copy" checkboxes,
 * a warning message and its visibility. Each checkbox starts as the inverse of an ExpertData flag.
 * The switch callback checks or clears all four boxes together and shows or hides the warning.
 * CopyingOrdersByType.Save reads this collection by index, so index 0 is buy, 1 is sell, 2 is
 * delete or partial close, and 3 is modify.
 */
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Controls.WarningPanel;
using Common.Localization;
using WelroTor.Lib.Data.Expert;
using System.Collections.Generic;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyingOrdersByType
{
    /// <summary>
    /// View model for the copy orders by type setting
    /// </summary>
    public class CopyingOrdersByTypeViewModel : BaseViewModel
    {
        /// <summary>
        /// A warning shown when the setting is disabled
        /// </summary>
        public static LocalizationItem WarningInfo = new LocalizationItem(
            "If this setting is disabled, market orders will not be copied to Receiver.",
            nameof(WarningInfo));
            
        /// <summary>
        /// Caption items kept in the same order as the checkbox list, whose indices Save relies on.
        /// </summary>
        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_0 = new LocalizationItem(
                "Do not copy BUY market orders",
                nameof(Checkbox_0));
                
            public static LocalizationItem Checkbox_1 = new LocalizationItem(
                "Do not copy SELL market orders",
                nameof(Checkbox_1));
                
            public static LocalizationItem Checkbox_2 = new LocalizationItem(
                "Do not copy Delete/Partial Close market orders",
                nameof(Checkbox_2));
                
            public static LocalizationItem Checkbox_3 = new LocalizationItem(
                "Do not copy Modify market orders",
                nameof(Checkbox_3));
        }

        /// <summary>
        /// The view model for a switch button that enables or disables setting
        /// </summary>
        private SettingSwitcherViewModel _switcherProperty;

        /// <summary>
        /// The switch button of the setting
        /// </summary>
        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        /// <summary>
        /// Checkboxes list
        /// </summary>
        private List<CheckboxViewModel> _checkboxCollectionProperty;
        
        /// <summary>
        /// Checkbox collection
        /// </summary>
        public List<CheckboxViewModel> CheckboxCollection
        {
            get => _checkboxCollectionProperty;
            set => Set(ref _checkboxCollectionProperty, value);
        }

        /// <summary>
        /// A collection of warning messages
        /// </summary>
        private List<InfoItem> _messages;

        /// <summary>
        /// A collection of warning messages
        /// </summary>
        public List<InfoItem> Messages
        {
            get => _messages;
            set => Set(ref _messages, value);
        }

        /// <summary>
        /// Message visibility state
        /// </summary>
        private Visibility _messageVisibility;

        /// <summary>
        /// Message visibility state
        /// </summary>
        public Visibility MessageVisibility
        {
            // This value is computed in the constructor from the switch state. It is held
            // separately from the visibility the InfoItem was created with.
            get => _messageVisibility;
            set => Set(ref _messageVisibility, value);
        }

        public CopyingOrdersByTypeViewModel(ExpertData data)
        {
            /* Pass control info data */
            Messages = new List<InfoItem>
            {
                new InfoItem(WarningInfo, Visibility.Collapsed)
            };

            // Reordering this list would change which ExpertData flag each box is saved into,
            // because Save reads CheckboxCollection[0] through [3] by position.
            CheckboxCollection = new List<CheckboxViewModel>
            {
                new CheckboxViewModel
                {
                    // A checked box means "do not copy". For example, CopyBuy = false starts this
                    // box checked.
                    CheckboxTextProperty = Checkboxes.Checkbox_0,
                    IsCheckedProperty = !data.CopyBuy
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_1,
                    IsCheckedProperty = !data.CopySell
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_2,
                    IsCheckedProperty = !data.CopyDeleteOrders
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_3,
                    IsCheckedProperty = !data.CopyModifyOrders
                }
            };
            
            // CopyingOrderByType is stored as false whenever Save sees the switch off, or the
            // switch on with all four boxes checked. In either case the view model reopens with
            // the switch off and the warning visible.
            var isOn = data.CopyingOrderByType;
            MessageVisibility = isOn ? Visibility.Collapsed : Visibility.Visible;
            
            SwitcherProperty =
                new SettingSwitcherViewModel(isOn,
                    value =>
                    {
                        // Turning the switch off checks every box, which matches the all-false
                        // flags that Save would store.
                        if (!value)
                        {
                            // This is List<T>.ForEach, so it covers all four boxes, unlike the
                            // Take(4) used for pending orders.
                            CheckboxCollection
                                .ForEach(x=> x.IsCheckedProperty = true);
                            
                            MessageVisibility = Visibility.Visible;
                        }
                        else
                        {
                            // Turning the switch on clears every box, so a Save right after it
                            // would set all four copy flags to true.
                            CheckboxCollection
                                .ForEach(x=> x.IsCheckedProperty = false);
                            
                            MessageVisibility = Visibility.Collapsed;
                        }
                    });
        }
    }
}
