/*
 * Edits the per-currency lot multipliers kept as one string in the receiver data. The constructor
 * parses that string into the view model's two-column list. Save writes the list back with
 * Stringify.
 */
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CurrencyLotSize
{
    using Common.Dependency.Terminal;
    using Common.Localization;
    using Data.Expert.Receiver;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Reflection;

    /// <summary>
    /// Interaction logic for CurrencyLotSize.xaml
    /// </summary>
    public partial class CurrencyLotSize : UserControl, ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Lot size for specific currencies", nameof(Label));

        public static LocalizationItem ButtonText = new LocalizationItem("Change", nameof(ButtonText));

        public static List<SearchItem> GetTags(Common.Primitives.Enums.RoleType a = default)
        {
            return Helpers.ParseTags(new[] { MethodBase.GetCurrentMethod()?.DeclaringType, typeof(CurrencyLotSizeViewModel) });
        }

        public CurrencyLotSizeViewModel Context => DataContext as CurrencyLotSizeViewModel;

        public CurrencyLotSize(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new CurrencyLotSizeViewModel(data.LotMultiplierSize);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            // Writes to the receiver data found through the terminal, not to the instance passed
            // to the constructor. There is no validation here, so Save always succeeds.
            var receiverData = Helpers.GetData<BaseReceiverData>(terminal);
            receiverData.LotMultiplierSize = Context.CurrencyMultiplierList.Stringify();
            return true;
        }
    }
}
