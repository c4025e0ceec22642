/*
 * Stores the close-side waiting settings. The constructor builds a CloseBetterPriceViewModel from
 * the receiver data. Save reads the chosen radio option, its pip values and its checkbox from that
 * view model and writes them into the receiver data fetched for the terminal. Options One, Two and
 * Three map onto WaitForCloseTypes None, Master and BreakEven.
 */
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.CloseBetterPrice
{
    /// <summary>
    /// Логика взаимодействия для CloseBetterPrice.xaml
    /// </summary>
    public partial class CloseBetterPrice : ILocalizationNode, ISettingControl
    {
        #region Loc text

        public static LocalizationItem Label = new LocalizationItem("Price adjustments for closing orders:");

        public static LocalizationItem NumericTitle = new LocalizationItem("Pips:");

        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Button_0
                = new LocalizationItem("Close the order immediately at the current market price");

            public static LocalizationItem Button_1
                = new LocalizationItem("Close when the price is at least _ or more pips better than the Source order close price");

            public static LocalizationItem Button_2
                = new LocalizationItem("Close when Profit of the order is");
        }

        public class Checkboxes : LocalizationNode
        {
            public static LocalizationItem Checkbox_0
                = new LocalizationItem("Close anyway if the price on Receiver is 1 or more pips worse than the Source order close price");

            public static LocalizationItem Checkbox_1
                = new LocalizationItem("Close anyway if the price on Receiver is 1 or more pips worse than the Source order close price");
        }

        #endregion

        /// <summary>
        /// Null if DataContext holds anything other than a CloseBetterPriceViewModel; Save depends
        /// on it being the one set in the constructor.
        /// </summary>
        public CloseBetterPriceViewModel Context => DataContext as CloseBetterPriceViewModel;

        public CloseBetterPrice(BaseReceiverData data)
        {
            InitializeComponent();

            DataContext = new CloseBetterPriceViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            // Values are written into the data object fetched for this terminal, not into the
            // constructor's argument.
            var d = Models.Helpers.GetData<BaseReceiverData>(terminal);

            switch (Context.SelectedItemProperty)
            {
                case CloseBetterPriceTypes.One:

                    // Option One turns waiting off and zeros both pip limits; CloseAnywayByMaxLoss
                    // is still set to true, the same value the parent writes when its switch is
                    // off.
                    d.WaitForCloseType = WaitForCloseTypes.None;
                    d.MinProfitPipsWhileWaitForClose = 0;
                    d.MaxLosesInPipsWhileWaitForClose = 0;
                    d.CloseAnywayByMaxLoss = true;
                    break;

                case CloseBetterPriceTypes.Two:

                    d.WaitForCloseType = WaitForCloseTypes.Master;
                    // The double pip value is cast to int, which drops the fraction, so 2.7
                    // becomes 2; option Two owns indices 0 and 1.
                    d.MinProfitPipsWhileWaitForClose = (int)Context.NumericValues[0];
                    d.CloseAnywayByMaxLoss = Context.CheckboxContextOne.IsCheckedProperty;
                    // An unchecked box stores 0 pips, and the view model treats 0 as unchecked on
                    // reload, so a checked box with 0 pips also comes back unchecked.
                    d.MaxLosesInPipsWhileWaitForClose = d.CloseAnywayByMaxLoss
                        ? (int)Context.NumericValues[1]
                        : 0;
                    break;

                case CloseBetterPriceTypes.Three:

                    d.WaitForCloseType = WaitForCloseTypes.BreakEven;
                    // Option Three mirrors option Two but uses indices 2 and 3 and the second
                    // checkbox.
                    d.MinProfitPipsWhileWaitForClose = (int)Context.NumericValues[2];
                    d.CloseAnywayByMaxLoss = Context.CheckboxContextTwo.IsCheckedProperty;
                    d.MaxLosesInPipsWhileWaitForClose = d.CloseAnywayByMaxLoss
                        ? (int)Context.NumericValues[3]
                        : 0;
                    break;
            }

            // No input is rejected, so the parent's chained Save always goes on to the next
            // control.
            return true;
        }
    }
}
