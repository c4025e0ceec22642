/*
 * Hosts the alias entry control. The constructor loads the markup and then binds either the
 * supplied AliasInputSetViewModel or a new one, and Context reads that binding back through a
 * cast.
 */
using Common.Localization;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping.Controls.AliasInputSet
{
    /// <summary>
    /// Логика взаимодействия для AliasInputSet.xaml
    /// </summary>
    public partial class AliasInputSet : UserControl, ILocalizationNode
    {
        /// <summary>
        /// Upper limit on input fields in one set. The view model's plus command stops adding
        /// fields at this count, and SymbolNameMappingViewModel passes the same limit to its list
        /// viewer.
        /// </summary>
        public const int MAX_VALUES = 10;

        public static LocalizationItem ButtonAdd = new LocalizationItem("Add", nameof(ButtonAdd));

        public AliasInputSetViewModel Context => DataContext as AliasInputSetViewModel;

        public AliasInputSet(AliasInputSetViewModel context = null)
        {
            InitializeComponent();
            DataContext = context ?? new AliasInputSetViewModel();
        }
    }
}
