/*
 * WPF user control code-behind that builds its XAML-defined visual tree and supplies English
 * default texts as localizable items.
 */
using Common.Localization;
using System.Windows.Controls;

namespace CTrader.Lib.v2.UI.Controls.CtAccountIdBox
{
    public partial class CtAccountIdBox : UserControl, ILocalizationNode
    {
        public CtAccountIdBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so one set of items is shared by every instance of the control.
        /// </summary>
        public static LocalizationItem Title = new LocalizationItem("Select the account ID:");
        public static LocalizationItem Demo = new LocalizationItem("Demo");
        public static LocalizationItem Live = new LocalizationItem("Live");
        public static LocalizationItem Login = new LocalizationItem("Login");
    }
}
