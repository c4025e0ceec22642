/*
 * Settings control for a receiver's custom lot size. Its view model is built from the receiver
 * data, and Save writes the user's choice back into the terminal's receiver data. The localization
 * items supply the label, the info text and the radio button captions, and GetTags exposes this
 * type for settings search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;
namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtCustomLotSize
{
    /// <summary>
    /// Interaction logic for CtCustomLotSize.xaml
    /// </summary>
    public partial class CtCustomLotSize : UserControl, ISettingControl, ILocalizationNode
    {
        public static LocalizationItem Label = new LocalizationItem("Use custom lot size", "Label");
        public static LocalizationItem Info = new LocalizationItem("Apply this option if Source and Receiver accounts have different balances", "Info");

        public CtCustomLotSizeViewModel Context => DataContext as CtCustomLotSizeViewModel;

        public CtCustomLotSize(CtReceiverData data)
        {
            InitializeComponent();
            DataContext = new CtCustomLotSizeViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var data = terminal.GetData<CtReceiverData>();
            // All three fields are reset first. Choosing None, or any type without a case,
            // therefore leaves multiplier 1, no fixed lot and lot size 0.
            data.UseFixedLot = false;
            data.LotMultiplier = 1;
            data.LotSize = 0;
            // Example: Multiply with 2 gives LotMultiplier 2, UseFixedLot false and LotSize 0.
            // Always with 0.1 gives UseFixedLot true, LotSize 0.1 and LotMultiplier 1.
            switch (Context.SelectedItemProperty)
            {
                case CtCustomLotSizeTypes.Multiply:
                    data.LotMultiplier = Context.GetSelectedValue();
                    break;
                case CtCustomLotSizeTypes.Always:
                    data.UseFixedLot = true;
                    data.LotSize = Context.GetSelectedValue();
                    break;
            }

            // Save always reports success, and no value is validated here.
            return true;
        }

        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Button_0 = new LocalizationItem("Multiply the lot size from the Source account by:", "Button_0");
            public static LocalizationItem Button_1 = new LocalizationItem("Use the fixed lot for copied orders:", "Button_1");
        }

        #region Static
        public static List<SearchItem> GetTags(RoleType type = default)
        {
            // The declaring type, CtCustomLotSize, is the only type passed to Helpers.ParseTags,
            // and the role argument is not used.
            var currentMethod = MethodBase.GetCurrentMethod();
            return Helpers.ParseTags(new Type[]
            {
                currentMethod?.DeclaringType
            });
        }
        #endregion
    }
}
