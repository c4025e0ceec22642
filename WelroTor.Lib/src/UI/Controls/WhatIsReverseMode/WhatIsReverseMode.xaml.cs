/*
 * Shows a fixed-size information dialog about reverse mode. Its texts are localizable static
 * items: a title, a label, an explanation, a button caption and six lines describing how each
 * order type is mapped. The control is its own DataContext, and Preset prepares the hosting modal
 * window.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;

namespace WelroTor.Lib.UI.Controls.WhatIsReverseMode
{
    /// <summary>
    /// Interaction logic for WhatIsReverseMode.xaml
    /// </summary>
    public partial class WhatIsReverseMode : UserControl, ILocalizationNode, IModalControl
    {
        public WhatIsReverseMode()
        {
            InitializeComponent();
            // XAML bindings resolve against this control itself.
            DataContext = this;
        }

        public static LocalizationItem
            Title = new LocalizationItem("Information about Reverse Mode", "Title"),
            Label = new LocalizationItem("Reverse Mode", "Label"),
            Info = new LocalizationItem("If you enable this feature, WelroTor will open opposite orders on the Receiver account. You can copy reversed trades from losing accounts (or losing EAs). In this case, your account will grow.", "Info"),
            ButtonText = new LocalizationItem("OK", "ButtonText");

        public class InfoItems : LocalizationNode
        {
            /// <summary>
            /// Each line pairs an order type with the opposite direction. Stop and limit orders
            /// also swap type, so SELL Stop becomes BUY Limit.
            /// </summary>
            public static LocalizationItem
                Item_0 = new LocalizationItem("BUY order will be copied as SELL", "Item_0"),
                Item_1 = new LocalizationItem("SELL order will be copied as BUY", "Item_1"),
                Item_2 = new LocalizationItem("SELL Stop order will be copied as BUY Limit", "Item_2"),
                Item_3 = new LocalizationItem("SELL Limit order will be copied as BUY Stop", "Item_3"),
                Item_4 = new LocalizationItem("BUY Stop order will be copied as SELL Limit", "Item_4"),
                Item_5 = new LocalizationItem("BUY Limit order will be copied as SELL Stop", "Item_5");
        }

        public void Preset(ModalWindow modal, UserControl a)
        {
            modal.Title = Title;
            // Setting the maximum size to the minimum pins the window at its minimum size, so it
            // cannot be resized.
            modal.MaxWidth = modal.MinWidth;
            modal.MaxHeight = modal.MinHeight;

            SettingsPreset.SetStyle(modal);
        }
    }
}
