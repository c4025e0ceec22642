/*
 * Holds the state for the pending-orders setting: a switch, six "do not copy" checkboxes, a
 * warning message and its visibility. Each checkbox starts as the inverse of an ExpertData copy
 * flag, so a checked box means that kind of order is not copied. The callback passed to the switch
 * keeps the first four checkboxes and the warning visibility in step with the switch. The two
 * execution checkboxes are left as the user set them. Properties are assigned through
 * BaseViewModel.Set.
 */
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Controls.WarningPanel;
using Common.Localization;
using WelroTor.Lib.Data.Expert;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyPendingOrders
{
    /// <summary>
    /// View model for the copy pending orders setting
    /// </summary>
    public class CopyPendingOrdersViewModel : BaseViewModel
    {
        /// <summary>
        /// A warning shown when the setting is disabled
        /// </summary>
        public static LocalizationItem WarningInfo = new LocalizationItem(
            "If this setting is disabled, pending orders will not be copied to Receiver.",
            nameof(WarningInfo));
            
        /// <summary>
        /// Localization items for the checkbox captions, declared in the same order as the checkbox
        /// list below.
        /// </summary>
        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_0 = new LocalizationItem(
                "Do not copy BUY STOP",
                nameof(Checkbox_0));
                
            public static LocalizationItem Checkbox_1 = new LocalizationItem(
                "Do not copy BUY LIMIT",
                nameof(Checkbox_1));
                
            public static LocalizationItem Checkbox_2 = new LocalizationItem(
                "Do not copy SELL STOP",
                nameof(Checkbox_2));
                
            public static LocalizationItem Checkbox_3 = new LocalizationItem(
                "Do not copy SELL LIMIT",
                nameof(Checkbox_3));

            public static LocalizationItem Checkbox_4 = new LocalizationItem(
                "Do not copy BUY Executions",
                nameof(Checkbox_4));

            public static LocalizationItem Checkbox_5 = new LocalizationItem(
                "Do not copy SELL Executions",
                nameof(Checkbox_5));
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

        public CopyPendingOrdersViewModel(ExpertData data)
        {
            /* Pass control info data */
            Messages = new List<InfoItem>
            {
                new InfoItem(WarningInfo, Visibility.Collapsed)
            };

            // The list order matters. Indices 0–3 are BUY STOP, BUY LIMIT, SELL STOP and SELL
            // LIMIT, and the switch callback touches only these through Take(4). Indices 4–5 are
            // the buy and sell execution boxes, which the callback leaves alone.
            CheckboxCollection = new List<CheckboxViewModel>
            {
                new CheckboxViewModel
                {
                    // The box is the negation of the stored flag. For example, CopyBuyStop = true
                    // gives an unchecked "Do not copy BUY STOP" box.
                    CheckboxTextProperty = Checkboxes.Checkbox_0,
                    IsCheckedProperty = !data.CopyBuyStop
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_1,
                    IsCheckedProperty = !data.CopyBuyLimit
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_2,
                    IsCheckedProperty = !data.CopySellStop
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_3,
                    IsCheckedProperty = !data.CopySellLimit
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_4,
                    IsCheckedProperty = !data.ProcessPendingBuyExecution
                },
                new CheckboxViewModel
                {
                    CheckboxTextProperty = Checkboxes.Checkbox_5,
                    IsCheckedProperty = !data.ProcessPendingSellExecution
                }
            };
            
            var isOn = data.CopyPendingOrders;
            // The warning is shown exactly when pending-order copying starts disabled.
            MessageVisibility = isOn ? Visibility.Collapsed : Visibility.Visible;
            
            // The callback receives the switch's boolean value and rewrites the checkbox states,
            // so earlier choices in the first four boxes are lost on each toggle.
            SwitcherProperty =
                new SettingSwitcherViewModel(isOn,
                    value =>
                    {
                        if (!value)
                        {
                            // Turning the switch off marks all four order types as "do not copy".
                            // Take yields the first four items, and MoreLinq's ForEach applies the
                            // change to each.
                            CheckboxCollection
                                .Take(4)
                                .ForEach(x=>x.IsCheckedProperty = true);
                            
                            MessageVisibility = Visibility.Visible;
                        }
                        else
                        {
                            // Turning the switch on clears those four boxes, so every pending
                            // order type becomes copyable again. The execution boxes keep their
                            // state.
                            CheckboxCollection
                                .Take(4)
                                .ForEach(x=>x.IsCheckedProperty = false);
                            
                            MessageVisibility = Visibility.Collapsed;
                        }
                    });
        }
    }
}
