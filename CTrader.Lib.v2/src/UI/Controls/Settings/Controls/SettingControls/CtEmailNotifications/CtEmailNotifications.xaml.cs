/*
 * Email notifications settings control. It shows a label, help text and an Edit button caption
 * from its localization items, and its view model takes the expert data but holds no state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtEmailNotifications
{
    /// <summary>
    /// Interaction logic for CtEmailNotifications.xaml
    /// </summary>
    public partial class CtEmailNotifications : UserControl, ISettingControl
    {
        /// <summary>
        /// The second argument of each item matches the field name.
        /// </summary>
        public static LocalizationItem Label = new LocalizationItem("Email notifications", "Label");
        public static LocalizationItem HelpQuestions = new LocalizationItem("Stay informed on any changes in your trading account through email alerts and push notifications.", "HelpQuestions");
        public static LocalizationItem ButtonText = new LocalizationItem("Edit", "ButtonText");

        public CtEmailNotificationsViewModel Context => DataContext as CtEmailNotificationsViewModel;

        public CtEmailNotifications(ExpertData data)
        {
            this.InitializeComponent();
            DataContext = new CtEmailNotificationsViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            // Nothing is written to the terminal data, and this control never blocks saving.
            return true;
        }

        #region Static

        public static List<SearchItem> GetTags(RoleType type = default)
        {
            // Only this control's own type is passed to Helpers.ParseTags, and the role argument
            // is unused.
            var currentMethod = MethodBase.GetCurrentMethod();
            return Helpers.ParseTags(new Type[]
            {
                currentMethod?.DeclaringType
            });
        }
        #endregion
    }
}
