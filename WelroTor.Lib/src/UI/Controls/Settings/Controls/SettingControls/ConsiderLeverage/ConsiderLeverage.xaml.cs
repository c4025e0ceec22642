/*
 * A settings control with a single on/off switch for the receiver's IsEnableSourceLeverage flag.
 * The constructor seeds the view model from the current receiver data. Save reads the switch state
 * back and writes it into the receiver data fetched for the given terminal.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.ConsiderLeverage
{
    /// <summary>
    /// Логика взаимодействия для ConsiderLeverage.xaml
    /// </summary>
    public partial class ConsiderLeverage : UserControl, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Consider Provider’s leverage");
        /// <summary>
        /// The role type argument is not used; tags are parsed from this control's type whatever
        /// role is passed.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType type = RoleType.None) => Helpers.ParseTags(typeof(ConsiderLeverage));

        public ConsiderLeverageViewModel Context => DataContext as ConsiderLeverageViewModel;

        public ConsiderLeverage(BaseReceiverData data)
        {
            InitializeComponent();

            DataContext = new ConsiderLeverageViewModel(data.IsEnableSourceLeverage);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var data = Helpers.GetData<BaseReceiverData>(terminal);
            data.IsEnableSourceLeverage = Context.SwitcherProperty.IsOnChecked;

            // Always reports success, since no value read from the switch is rejected.
            return true;
        }
    }
}
