/*
 * Stores the open-side waiting settings. Save first turns on price waiting and execution price
 * borders and gives two borders wide fixed values. It then sets the long top border and the short
 * bottom border from the selected option and its pip value; option One instead turns both flags
 * off. The signs chosen here are the ones OpenBetterPriceViewModel reads back to decide which
 * option to restore.
 */
using Common.Dependency.Terminal;
using Common.Localization;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using System;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.OpenBetterPrice
{
    /// <summary>
    /// Логика взаимодействия для OpenBetterPrice.xaml
    /// </summary>
    public partial class OpenBetterPrice : ILocalizationNode, ISettingControl
    {
        #region Loc text

        public static LocalizationItem Label = new LocalizationItem("Price adjustments for opening orders:");

        public static LocalizationItem NumericTitle = new LocalizationItem("Pips:");

        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Button_0
                = new LocalizationItem("Open the order immediately at the current market price");

            public static LocalizationItem ButtonPreLabel =
                new LocalizationItem("The open price on the Receiver account should be:");

            public static LocalizationItem Button_1
                = new LocalizationItem("At least better");

            public static LocalizationItem Button_2
                = new LocalizationItem("Equal or better");

            public static LocalizationItem Button_3
                = new LocalizationItem("No worse");

            public static LocalizationItem ButtonPostLabel =
                new LocalizationItem("Than the original price on the Source account");
        }

        #endregion

        public OpenBetterPriceViewModel Context => DataContext as OpenBetterPriceViewModel;

        public OpenBetterPrice(BaseReceiverData data)
        {
            InitializeComponent();

            DataContext = new OpenBetterPriceViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var d = Models.Helpers.GetData<BaseReceiverData>(terminal);

            // Both flags start on for every option, and only option One turns them off again.
            d.WaitForOpenPrice = d.EnableExecutionPriceBorders = true;

            // These two borders get the same values whatever the option; the view model reads a
            // short top border of 10000 together with a zero long top border as option Three.
            d.TopExecutionPriceBorderShort = 10000M;
            d.BottomExecutionPriceBorderLong = -10000M;

            switch (Context.SelectedItemProperty)
            {
                case OpenBetterPriceTypes.One:
                    // Option One leaves TopExecutionPriceBorderLong and
                    // BottomExecutionPriceBorderShort at whatever values they already held.
                    d.WaitForOpenPrice = d.EnableExecutionPriceBorders = false;
                    break;

                case OpenBetterPriceTypes.Two:
                    {
                        // For 3 pips, the long top border becomes -3 and the short bottom border
                        // becomes 3; on reload, the view model recognizes option Two by the
                        // negative long border.
                        var value = Convert.ToDecimal(Context.NumericValues[0]);

                        d.TopExecutionPriceBorderLong = -value;
                        d.BottomExecutionPriceBorderShort = value;
                    }
                    break;

                case OpenBetterPriceTypes.Three:
                    // Both borders at 0, together with the short top border of 10000 set above, is
                    // the pattern that reloads as option Three.
                    d.TopExecutionPriceBorderLong = d.BottomExecutionPriceBorderShort = 0;
                    break;

                case OpenBetterPriceTypes.Four:
                    {
                        var value = Convert.ToDecimal(Context.NumericValues[1]);

                        // The signs are the reverse of option Two, so 3 pips gives a long top
                        // border of 3 and a short bottom border of -3; a value of 0 here reloads
                        // as option Three.
                        d.TopExecutionPriceBorderLong = value;
                        d.BottomExecutionPriceBorderShort = -value;
                    }
                    break;
            }

            // No input is rejected, so the result is always true.
            return true;
        }
    }
}
