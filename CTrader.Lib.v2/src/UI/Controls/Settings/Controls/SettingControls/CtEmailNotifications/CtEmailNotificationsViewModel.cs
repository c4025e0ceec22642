/*
 * Empty view model for the email notifications control; the constructor accepts the expert data
 * but neither stores nor reads it.
 */
using Common.Localization;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.Data.Expert;
namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtEmailNotifications
{
    public class CtEmailNotificationsViewModel : WelroTor.Lib.UI.BaseViewModel
    {
        public CtEmailNotificationsViewModel(ExpertData data)
        {
        }
    }
}
