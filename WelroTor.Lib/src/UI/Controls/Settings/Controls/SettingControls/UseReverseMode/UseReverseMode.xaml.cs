/*
 * Settings control for reverse mode. The constructor wraps the receiver data in a view model, and
 * Save reads the switcher and the two checkboxes back into the data it fetches from the terminal.
 * GetTags feeds the settings search, and the static localization items hold the label, info, link
 * and help texts.
 */
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.WhatIsReverseMode;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.UseReverseMode
{
    /// <summary>
    /// Логика взаимодействия для UseReverseMode.xaml
    /// </summary>
    public partial class UseReverseMode : ILocalizationNode, ISettingControl
    {
        public static List<SearchItem> GetTags(RoleType a = RoleType.Receiver)
        {
            // The declaring type is resolved by reflection at run time, so it is this class. The
            // WhatIsReverseMode type is added so its texts are searchable from this setting too.
            var types = new[]
            {
                System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType,
                typeof(WhatIsReverseMode.WhatIsReverseMode),
            };

            return Helpers.ParseTags(types);
        }

        /// <summary>
        /// Context is null whenever DataContext is not a UseReverseModeViewModel. Save dereferences
        /// it, so it relies on the constructor having set the view model.
        /// </summary>
        public UseReverseModeViewModel Context => DataContext as UseReverseModeViewModel;

        #region Loc text

        public static LocalizationItem Label = new LocalizationItem("Use Reverse Mode");

        public static LocalizationItem Info = new LocalizationItem("Copy opposite orders from the Source account. In this case, BUY is copied as SELL. And vice versa.");

        public static LocalizationItem Link = new LocalizationItem("What is Reverse Mode?");

        /// <summary>
        /// The help text describes two ways of carrying Stop Loss and Take Profit into the reversed
        /// trade. Save stores the choice in Reverse_SL_TP_InReverseMode from the first checkbox.
        /// </summary>
        public static LocalizationItem HelpQuestions = new LocalizationItem("When the Source account opens the trade and sets Stop Loss and Take Profit, the Receiver account has two possible ways to copy this trade:\n" +
                                "\n" +
                                "It can make Stop Losses on both accounts equal.\n" +
                                "\n" +
                                "For example, the Source account opens the long trade (buy) with 20 pips Stop Loss and 40 pips Take Profit. WelroTor replicates it on the Receiver account and opens the short trade (sell) with 20 pips Stop Loss and 40 pips Take Profit. In this case, you get absolutely equal reversed trade.\n" +
                                "\n" +
                                "It can make Stop Loss of the Source account equal to Take Profit of the Receiver account. And vice versa.\n" +
                                "\n" +
                                "For example, the Source account account opens the long trade (buy) with 20 pips Stop Loss and 40 pips Take Profit. WelroTor replicates it on the Receiver account and opens the short trade (sell) with 40 pips Stop Loss and 20 pips Take Profit. In this case, you get absolutely equal reversed trade with opposite Stop Loss and Take Profit.");
        #endregion

        public UseReverseMode(BaseReceiverData data)
        {
            InitializeComponent();

            // Context and Save read the view model only through DataContext, so it must be
            // assigned here.
            DataContext = new UseReverseModeViewModel(data);
        }

        /// <summary>
        /// Both reverse options are saved as false whenever reverse mode is off, whatever their
        /// checkboxes show.
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            // Fields are written directly onto the object GetData returns; nothing else is passed
            // back.
            var d = Models.Helpers.GetData<BaseReceiverData>(terminal);

            var useOptions = Context.SwitcherProperty.IsOnChecked;

            d.ReverseMode = useOptions;
            // The first checkbox in the collection controls the stop loss and take profit swap,
            // and the last one controls spreads. Reordering the collection changes their meaning.
            d.Reverse_SL_TP_InReverseMode = useOptions &&
                                            Context.CheckboxCollection.First().IsCheckedProperty;
            d.UseSpreadsInReverseMode = useOptions &&
                                        Context.CheckboxCollection.Last().IsCheckedProperty;

            // No input is checked, so Save always reports success.
            return true;
        }
    }
}
