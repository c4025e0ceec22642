/*
 * Shows a modal dialog with one button per platform and, through the static Ask, returns the
 * platform picked.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.App.Schema
{
    /// <summary>
    /// Asks on which platform a new terminal runs.
    /// </summary>
    public partial class PlatformChoice : UserControl, ILocalizationNode
    {
        public static LocalizationItem Title = new LocalizationItem("Choose the platform", nameof(Title));
        public static LocalizationItem MetaTrader = new LocalizationItem("MetaTrader 4 / 5", nameof(MetaTrader));
        public static LocalizationItem CTrader = new LocalizationItem("cTrader", nameof(CTrader));

        /// <summary>
        /// Keeps its default value until a button is pressed; Ask reads it only after a positive
        /// dialog result.
        /// </summary>
        private PlatformType _choice;

        public PlatformChoice() => InitializeComponent();

        /// <summary>
        /// The chosen platform, or null when the window was closed without a choice.
        /// </summary>
        public static PlatformType? Ask()
        {
            var choice = new PlatformChoice();
            // _choice is returned only when ShowDialog reports true, which Choose causes by
            // setting DialogResult; a false result gives null.
            return ModalWindow.ShowDialog(choice, Title) ? choice._choice : null;
        }

        private void OnMetaTrader(object sender, RoutedEventArgs e) => Choose(PlatformType.MetaTrader);

        private void OnCTrader(object sender, RoutedEventArgs e) => Choose(PlatformType.CTrader);

        private void Choose(PlatformType platform)
        {
            _choice = platform;
            // Setting DialogResult to true closes the hosting window and ends the modal dialog
            // with a positive result.
            Window.GetWindow(this).DialogResult = true;
        }
    }
}
