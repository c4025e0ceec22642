/*
 * Edits a receiver's magic number filter: the constructor wraps the receiver data in a
 * MagicNumFilterViewModel, and Save writes the chosen numbers back into the data found for the
 * given terminal. Save empties both the allowed and disallowed lists, then refills at most one of
 * them according to the selected radio option, so the numbers never land in both lists. It returns
 * false only when no option is selected while the list holds numbers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MagicNumFilter
{
    public partial class MagicNumFilter : ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Magic number filter", nameof(Label));

        public static LocalizationItem TextBoxTitle =
            new LocalizationItem("Magic numbers list", nameof(TextBoxTitle));

        /// <summary>
        /// Collects search tags from this control and from its view model; the role argument is
        /// ignored.
        /// </summary>
        public static new List<SearchItem> GetTags(RoleType _ = new RoleType())
        {
            return Helpers.ParseTags(MethodBase.GetCurrentMethod().DeclaringType,
                typeof(MagicNumFilterViewModel));
        }

        #region Properties

        public MagicNumFilterViewModel Context => DataContext as MagicNumFilterViewModel;

        #endregion

        public MagicNumFilter(BaseReceiverData data)
        {
            InitializeComponent();
            DataContext = new MagicNumFilterViewModel(data);
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var data = Helpers.GetData<BaseReceiverData>(terminal);
            // Both lists are cleared first so that turning the switch off or changing the option
            // leaves no numbers from an earlier save.
            data.AllowedMagicNumbers.Clear();
            data.DisallowedMagicNumbers.Clear();

            // Check if switcher is not selected
            if (Context.SwitcherProperty.IsOffChecked)
                return true;

            // Deferred query: the numbers are converted to strings only when AddRange or Count
            // enumerates it.
            var items = Context.NumberList.Select(i => i.ToString());
            switch (Context.SelectedItemProperty)
            {
                case MagicNumFilterTypes.CopyOn:
                    data.AllowedMagicNumbers.AddRange(items);
                    break;
                case MagicNumFilterTypes.CopyOff:
                    data.DisallowedMagicNumbers.AddRange(items);
                    break;
                case MagicNumFilterTypes.None:
                    // Numbers entered with no option chosen fail validation, and both lists stay
                    // empty in that case.
                    if (items.Count(_ => true) > 0)
                        return false;
                    break;
            }

            return true;
        }

        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem CopyOn =
                new LocalizationItem("COPY orders for the magic numbers in the list", nameof(CopyOn));

            public static LocalizationItem CopyOff =
                new LocalizationItem("DO NOT COPY orders for the magic numbers in the list", nameof(CopyOff));
        }
    }
}
