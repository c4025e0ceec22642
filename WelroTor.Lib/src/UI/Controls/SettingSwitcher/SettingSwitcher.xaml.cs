/*
 * A WPF control that reads its view model from DataContext and shares static On and Off
 * localization items.
 */
using System.Windows.Controls;
using Common.Localization;


namespace WelroTor.Lib.UI.Controls.SettingSwitcher
{
    public partial class SettingSwitcher : UserControl, ILocalizationNode
    {
        /// <summary>
        /// Null when DataContext is unset or holds another type, because as does not throw.
        /// </summary>
        public SettingSwitcherViewModel Context => DataContext as SettingSwitcherViewModel; 

        public SettingSwitcher() => InitializeComponent();

        /// <summary>
        /// Chains to this() so the XAML loads before DataContext is assigned.
        /// </summary>
        public SettingSwitcher(SettingSwitcherViewModel context) : this()
            => DataContext = context;
        
        #region Localization
        public static LocalizationItem On  = new LocalizationItem("On", "On");
        public static LocalizationItem Off = new LocalizationItem("Off", "Off");
        #endregion
    }
}
