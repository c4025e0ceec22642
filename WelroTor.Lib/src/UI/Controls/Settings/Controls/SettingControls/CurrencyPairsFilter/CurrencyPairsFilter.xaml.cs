/*
 * Lets the user copy orders only for listed symbols, or copy everything except them. Save first
 * clears both the allowed and disallowed lists on the receiver data, then fills the one that
 * matches the selected mode. With the switcher off, both lists are left empty. Save returns false
 * only when pairs are listed but no mode is selected.
 */
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CurrencyPairsFilter
{
    using Common.Dependency.Terminal;
    using Common.Localization;
    using Common.Primitives.Enums;
    using Data.Expert.Receiver;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Interaction logic for CurrencyPairsFilter.xaml
    /// </summary>
    public partial class CurrencyPairsFilter : UserControl, ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Currency pairs filter", nameof(Label));

        public static LocalizationItem TextBoxTitle = new LocalizationItem("Pairs list", nameof(TextBoxTitle));

        /// <summary>
        /// Localized labels for the two filter modes shown as radio buttons.
        /// </summary>
        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem CopyOn = new LocalizationItem("COPY orders for the pairs in the list",
                nameof(CopyOn));

            public static LocalizationItem CopyOff = new LocalizationItem(
                "DO NOT COPY orders for the pairs in the list", nameof(CopyOff));
        }

        public static List<SearchItem> GetTags(RoleType a = default)
        {
            return Helpers.ParseTags(new[] { MethodBase.GetCurrentMethod()?.DeclaringType, typeof(CurrencyPairsFilterViewModel) });
        }
        
        public CurrencyPairsFilterViewModel Context => DataContext as CurrencyPairsFilterViewModel;

        public CurrencyPairsFilter(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new CurrencyPairsFilterViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var receiverData = Helpers.GetData<BaseReceiverData>(terminal);
            // Both lists are cleared on every save, so at most one of them ends up populated.
            receiverData.AllowedSymbols.Clear();
            receiverData.DisallowedSymbols.Clear();
            if (Context.SwitcherProperty.IsOffChecked) return true;

            // This query is deferred and is only enumerated in the branch that uses it.
            var items = Context.CurrencyPairList.Select(i => i.ToString());

            switch (Context.SelectedItemProperty)
            {
                case CurrencyPairsFilterTypes.CopyOn:
                    receiverData.AllowedSymbols.AddRange(items);
                    break;
                case CurrencyPairsFilterTypes.CopyOff:
                    receiverData.DisallowedSymbols.AddRange(items);
                    break;
                // When the mode is None and the list holds pairs, the save is rejected. An empty
                // list with None is accepted.
                case CurrencyPairsFilterTypes.None:
                    if (items.Count(_ => true) > 0) return false;
                    break;
                default:
                    break;
            }
            return true;
        }
    }
}
