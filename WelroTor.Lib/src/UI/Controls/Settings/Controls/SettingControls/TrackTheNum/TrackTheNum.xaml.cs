/*
 * Settings control for tracking the number of open orders before an order is opened, bound to a
 * TrackTheNumViewModel built from the source data. Save writes the order list into OpenOrdersTrack
 * only while the switcher is on, and stores an empty string otherwise. For CtSourceData it also
 * stores the checkbox state in IsOpenOrdersTrackAutoDecrement.
 */
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Primitives.Enums;
using Common.Localization;
using Common.Dependency.Terminal;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.TrackTheNum
{
    /// <summary>
    /// Логика взаимодействия для TrackTheNum.xaml
    /// </summary>
    public partial class TrackTheNum : UserControl, ISettingControl
    {
        #region Localize

        public static LocalizationItem Label = new LocalizationItem("Track the number of open orders before opening an order", nameof(Label));
        public static LocalizationItem ButtonText = new LocalizationItem("Open order settings", nameof(ButtonText));
        public static LocalizationItem CtCheckboxText = new LocalizationItem("Automatic list management (reduction and cleanup)", nameof(CtCheckboxText));
        #endregion

        #region Settings

        public static List<SearchItem> GetTags(RoleType a = default) => Helpers.ParseTags(new[]
        {
            MethodBase.GetCurrentMethod()?.DeclaringType,
            typeof(TrackTheNumViewModel)
        });

        #endregion

        public TrackTheNumViewModel Context => DataContext as TrackTheNumViewModel;

        public TrackTheNum(BaseSourceData data)
        {
            InitializeComponent();
            DataContext = new TrackTheNumViewModel(data);
        }

        /// <summary>
        /// Returns true in every case. Turning the switcher off clears the stored list but leaves
        /// the rows in the view model.
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            BaseSourceData data = Helpers.GetData<BaseSourceData>(terminal);
            data.OpenOrdersTrack = Context.SwitcherProperty.IsOnChecked ? Context.OpenOrdersList.Stringify() : string.Empty;
            if (data is CtSourceData ctData)
            {
                // The view model creates CheckboxContext only when its own data was CtSourceData.
                // This branch therefore expects the terminal's data to be of the same type as the
                // data the control was built from.
                ctData.IsOpenOrdersTrackAutoDecrement = Context.CheckboxContext.IsCheckedProperty;
            }

            return true;
        }
    }
}
