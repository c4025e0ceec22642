/*
 * Adds a form field for an "copy up to this date" expiry on the receiver. The constructor sets the
 * label and info text and seeds a calendar view model with the current expiration time. Save turns
 * the picked date into three receiver fields, and default(DateTime) stands for "no date chosen".
 */
using WelroTor.Lib.UI.Controls.CalendarField;
using WelroTor.Lib.UI.Controls.Fields;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using Common.Dependency.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using Helpers = WelroTor.Lib.UI.Controls.Settings.Models.Helpers;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyOrders
{
    /// <summary>
    /// Interaction logic for the setting control
    /// </summary>
    public class CopyOrders : BaseFormField, ISettingControl, ILocalizationNode
    {
        /// <summary>
        /// Setting label text
        /// </summary>
        public static LocalizationItem Title = new LocalizationItem(
            "Copy orders:",
            nameof(Title));

        public static LocalizationItem Info = new LocalizationItem(
            "Up to the specified date",
            nameof(Info));

        /// <summary>
        /// Tags come only from this control's declaring type, and the role argument is not used.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType role = RoleType.Source) => Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Data context for the calendar field
        /// </summary>
        public CalendarFieldViewModel CalendarContext { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CopyOrders(DateTime expirationTime)
        {
            Label = Title;
            InfoText = Info;
            // This must be set before InitControl because the calendar field is built around this
            // context, and Save reads the date from it later.
            CalendarContext = new CalendarFieldViewModel(expirationTime);
            InitControl(new CalendarField.CalendarField(CalendarContext), false);
        }

        /// <summary>
        /// Save all the data from wpf form fields
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            BaseReceiverData data = Helpers.GetData<BaseReceiverData>(terminal);
            var datetime = CalendarContext.Value;

            // An unset date clears the expiry and sets AllowAccess to true. Any real date sets
            // IsExpirationDate to true and AllowAccess to false, so these two flags are always
            // opposites after Save.
            if (datetime == default(DateTime))
            {
                data.AllowAccess = true;
                data.IsExpirationDate = false;
                data.ExpirationTime = default(DateTime);
            }
            else
            {
                data.AllowAccess = false;
                data.IsExpirationDate = true;
                data.ExpirationTime = CalendarContext.Value;
            }
            // There is no validation path, so the result is always true.
            return true;
        }
    }
}
