/*
 * Holds the settings control for custom lot sizing: the constructor wraps the given ReceiverData
 * in a CustomLotSizeViewModel, and Save writes the chosen sizing mode into the ReceiverData
 * obtained for a terminal. Save first puts every sizing field back to its neutral value, then sets
 * only the fields of the selected mode, using one value from the view model. The nested and static
 * localization items supply the option texts, the heading and the hint.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomLotSize
{
    public partial class CustomLotSize : UserControl, ILocalizationNode, ISettingControl
    {
        /// <summary>
        /// Search tags are parsed from both the control type and its view model type.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType type = RoleType.None) =>
            Helpers.ParseTags(typeof(CustomLotSize), typeof(CustomLotSizeViewModel));

        /// <summary>
        /// Save reads this without a null check, so it relies on the constructor having set a
        /// CustomLotSizeViewModel as the DataContext.
        /// </summary>
        public CustomLotSizeViewModel Context => this.DataContext as CustomLotSizeViewModel;

        public CustomLotSize(ReceiverData data)
        {
            this.InitializeComponent();

            this.DataContext = new CustomLotSizeViewModel(data);
        }

        /// <summary>
        /// All sizing fields are reset first, so only the selected mode leaves non-default values
        /// in the data.
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            // Save writes into whatever ReceiverData Helpers.GetData returns for the terminal, not
            // into the data passed to the constructor.
            ReceiverData data = Helpers.GetData<ReceiverData>(terminal);

            data.AutoAdjustLotSizeBasedOnAccountEquity = false;
            data.AutoAdjustLotSizeBasedOnBalance = false;
            data.UseFixedLot = false;
            data.RiskPercentage = 0;
            data.RiskBalancePercentage = 0;

            // The multiplier defaults to 1 and the lot size to 0, so modes that do not set them
            // are not scaled.
            data.LotMultiplier = 1.0m;
            data.LotSize = 0;
            // Every case reads the same GetSelectedValue, which becomes a multiplier, a fixed lot
            // or a percentage depending on the mode; for example, Always with 0.1 ends with
            // UseFixedLot true, LotSize 0.1 and LotMultiplier 1. A mode matching no case leaves
            // all the reset values in place.
            switch (Context.SelectedItemProperty)
            {
                case CustomLotSizeTypes.Multiply:
                    data.LotMultiplier = Context.GetSelectedValue();
                    break;
                case CustomLotSizeTypes.Proportional:
                    data.AutoAdjustLotSizeBasedOnAccountEquity = true;
                    // With equity-proportional mode, the extra multiplier is applied only when its
                    // checkbox is ticked, otherwise it stays at 1.
                    if (Context.CheckboxContextProperty.IsCheckedProperty)
                        data.LotMultiplier = Context.GetSelectedValue();
                    break;
                case CustomLotSizeTypes.ProportionalBalance:
                    data.AutoAdjustLotSizeBasedOnBalance = true;
                    // The balance mode uses its own checkbox, so each proportional mode decides
                    // separately whether the multiplier applies.
                    if (Context.CheckboxContextBalanceProperty.IsCheckedProperty)
                        data.LotMultiplier = Context.GetSelectedValue();
                    break;
                case CustomLotSizeTypes.Always:
                    data.UseFixedLot = true;
                    data.LotSize = Context.GetSelectedValue();
                    break;
                // Maximum is the equity risk percentage; RiskBalance below is the balance-based
                // one.
                case CustomLotSizeTypes.Maximum:
                    data.RiskPercentage = Context.GetSelectedValue();
                    break;
                case CustomLotSizeTypes.RiskBalance:
                    data.RiskBalancePercentage = Context.GetSelectedValue();
                    break;
            }

            // No validation happens here, so any selected value is accepted.
            return true;
        }

        /// <summary>
        /// Texts for the six mode options; Save handles six modes.
        /// </summary>
        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Button_0 = new LocalizationItem("Multiply the lot size from the Source account by:", nameof(Button_0));

            public static LocalizationItem Button_1 = new LocalizationItem("Set the proportional lot based on Source/Receiver Equity ratio:", nameof(Button_1));
            public static LocalizationItem ButtonBalance = new LocalizationItem("Set the proportional lot based on Source/Receiver Balance ratio:", nameof(ButtonBalance));

            public static LocalizationItem Button_2 = new LocalizationItem("Use the fixed lot for copied orders:", nameof(Button_2));

            public static LocalizationItem Button_3 = new LocalizationItem("Set the maximum percentage of Equity risk per one order:", nameof(Button_3));
            public static LocalizationItem Button_4 = new LocalizationItem("Set the maximum percentage of Balance risk per one order:", nameof(Button_4));
        }

        /// <summary>
        /// Heading and explanatory text for the whole control.
        /// </summary>
        public static LocalizationItem Label = new LocalizationItem("Use custom lot size", nameof(Label));
        public static LocalizationItem Info = new LocalizationItem("Apply this option if Source and Receiver accounts have different balances", nameof(Info));
    }
}
