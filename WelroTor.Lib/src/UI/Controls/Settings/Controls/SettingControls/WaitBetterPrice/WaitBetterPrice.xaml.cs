/*
 * Builds the wait-for-better-price setting from an open control and a close control stacked in
 * SettingsPanel, plus an on/off switch held by WaitBetterPriceViewModel. The switch callback
 * forwards every change to both children's SwitcherChanged, so their selections follow the switch.
 * Save writes neutral values to all waiting fields when the switch is off; otherwise it delegates
 * to the open control and then to the close control.
 */
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.CloseBetterPrice;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice.OpenBetterPrice;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.WarningPanel;
using System.Collections.Generic;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice
{
    /// <summary>
    /// Логика взаимодействия для WaitBetterPrice.xaml
    /// </summary>
    public partial class WaitBetterPrice : ISettingControl
    {
        #region Loc text

        public static LocalizationItem Label = new LocalizationItem("Wait for better price before opening/closing market orders");

        public class Warning : LocalizationNode
        {
            public static LocalizationItem Message_0 =
                new LocalizationItem("Some orders:");

            public static LocalizationItem Message_1 =
                new LocalizationItem("May be skipped if the price never reaches the desired level.");

            public static LocalizationItem Message_2 =
                new LocalizationItem("May be opened with delay (Copier will wait for a better price in the market).");

            public static LocalizationItem Message_3 =
                new LocalizationItem("May be cancelled by one of the filters (see filters tab) while Copier is waiting for a better price.");

            public static LocalizationItem Message_4 =
                new LocalizationItem("There is no guarantee that Copier will open/close orders at the desired price. It will TRY to do it if the market is friendly enough.");
        }

        #endregion

        /// <summary>
        /// Collects this control's type, its view model and both child control types, and hands
        /// them to Helpers.ParseTags to build the search entries.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType a = RoleType.Receiver)
        {
            var types = new[]
            {
                System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType,
                typeof(WaitBetterPriceViewModel),
                typeof(OpenBetterPrice.OpenBetterPrice),
                typeof(CloseBetterPrice.CloseBetterPrice)
            };

            return Helpers.ParseTags(types);
        }

        public WaitBetterPriceViewModel Context => DataContext as WaitBetterPriceViewModel;

        OpenBetterPrice.OpenBetterPrice _openItem;
        CloseBetterPrice.CloseBetterPrice _closeItem;

        public WaitBetterPrice(BaseReceiverData data)
        {
            InitializeComponent();

            // The children must exist before the view model is built, because the switcher
            // callback dereferences _openItem and _closeItem.
            InitItems(data);

            DataContext = new WaitBetterPriceViewModel(isOn: false /*default mode*/, setSwitcher: value =>
            {
                _openItem.Context.SwitcherChanged(value);
                _closeItem.Context.SwitcherChanged(value);
            });

            // The switch is on if either side has waiting configured; for example, open waiting
            // off with close type Master still turns it on.
            var isTurnedOn = data.WaitForOpenPrice || data.WaitForCloseType != WaitForCloseTypes.None;

            Context.SwitcherProperty.IsOnChecked = isTurnedOn;
        }

        void InitItems(BaseReceiverData data)
        {
            _openItem = new OpenBetterPrice.OpenBetterPrice(data);
            SettingsPanel.Children.Add(_openItem);

            SettingsPanel.Children.Add(new Separator());

            _closeItem = new CloseBetterPrice.CloseBetterPrice(data);
            SettingsPanel.Children.Add(_closeItem);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var d = Models.Helpers.GetData<BaseReceiverData>(terminal);

            // With the switch off, the children are not asked to save, so every waiting field is
            // reset here instead. Borders and pip limits go to 0, both flags go off, the close
            // type becomes None, and CloseAnywayByMaxLoss is set to true, as option One of the
            // close control also writes.
            if (!Context.SwitcherProperty.IsOnChecked)
            {
                d.WaitForCloseType = WaitForCloseTypes.None;
                d.TopExecutionPriceBorderLong = d.TopExecutionPriceBorderShort = 0;
                d.BottomExecutionPriceBorderLong = d.BottomExecutionPriceBorderShort = 0;
                d.EnableExecutionPriceBorders =
                    d.WaitForOpenPrice = false;
                d.MinProfitPipsWhileWaitForClose = d.MaxLosesInPipsWhileWaitForClose = 0;
                d.CloseAnywayByMaxLoss = true;
                return true;
            }

            // Open is saved first, and && would skip the close control if open returned false,
            // though both child Save methods always return true. The two write separate fields, so
            // their order does not change the result.
            return _openItem.Save(terminal) && _closeItem.Save(terminal);
        }
    }
}
