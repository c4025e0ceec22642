/*
 * Settings control for symbol name mapping. It builds its SymbolNameMappingViewModel from the
 * receiver data passed in. GetTags hands this type and its view model to Helpers.ParseTags. Save
 * writes the view model's alias list back into the terminal's receiver data through
 * SymbolsMapping.CopyFrom.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Primitives.Enums;
using Common.Localization;
using Common.Dependency.Terminal;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping
{
    /// <summary>
    /// Логика взаимодействия для SymbolNameMapping.xaml
    /// </summary>
    public partial class SymbolNameMapping : UserControl, ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Symbol name mapping", nameof(Label));
        public static LocalizationItem ButtonText = new LocalizationItem("Open", nameof(ButtonText));

        public static List<SearchItem> GetTags(RoleType a = default) => Helpers.ParseTags(new[]
        {
            MethodBase.GetCurrentMethod()?.DeclaringType,
            typeof(SymbolNameMappingViewModel)
        });

        public SymbolNameMappingViewModel Context => DataContext as SymbolNameMappingViewModel;

        public SymbolNameMapping(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new SymbolNameMappingViewModel(data);
        }

        /// <summary>
        /// Returns true in every case. The text stored is the current alias collection, which
        /// changes only when the mapping modal is confirmed.
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            BaseReceiverData data = Helpers.GetData<BaseReceiverData>(terminal);
            data.SymbolsMapping.CopyFrom(Context.AliasCollection.Stringify());

            return true;
        }
    }
}
