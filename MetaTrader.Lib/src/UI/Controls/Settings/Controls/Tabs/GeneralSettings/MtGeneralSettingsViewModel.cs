/*
 * Extends the shared general-settings tab for MetaTrader by inserting a paths box backed by a
 * MetaTrader paths view model, an allowed-accounts control and an e-mail control into the base
 * layout. GetTags hides the base version: base-type tags come first, then tags parsed from this
 * type and the root type, then the tags of the three inserted controls. Source and receiver roles
 * get the same tags and the same inserts. Any other role gets no control tags.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Controls.PathsBox;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AllowedAccounts;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.EmailSend;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings;
using WelroTor.Lib.UI.Controls.Settings.Models;
using MetaTrader.Lib.UI.Controls.PathsBox;
using MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings;
using MetaTrader.Lib.UI.Controls.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Terminal;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings
{

    public class MtGeneralSettingsViewModel : global::WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings.GeneralSettingsViewModel
    {
        public static new List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            var tags = Helpers.GetTagsByType(MethodBase.GetCurrentMethod()?.DeclaringType?.BaseType, rootType, type);
            tags.AddRange(Helpers.ParseTags(new[] { rootType, MethodBase.GetCurrentMethod()?.DeclaringType }));

            Helpers.AddRanges(tags, type switch
            {
                RoleType.Source => new[]
                {
                    WelroTor.Lib.UI.Controls.PathsBox.PathsBox.GetTags(RoleType.None),
                    AllowedAccounts.GetTags(RoleType.None),
                    EmailSend.GetTags(RoleType.None)
                },
                RoleType.Receiver => new[]
                {
                    WelroTor.Lib.UI.Controls.PathsBox.PathsBox.GetTags(RoleType.None),
                    AllowedAccounts.GetTags(RoleType.None),
                    EmailSend.GetTags(RoleType.None)
                },
                _ => Array.Empty<List<SearchItem>>()
            });

            return tags;
        }


        public MtGeneralSettingsViewModel(MtTerminalViewModel terminal) : base(terminal)
        {
        }

        protected override void InitSource()
        {
            base.InitSource();

            // This runs after base.InitSource so the indexes refer to the base layout. Index 4 is
            // not targeted, and null entries go at 5 and 7 between the inserted controls.
            InsertItem(3, new WelroTor.Lib.UI.Controls.PathsBox.PathsBox(new MtPathsBoxViewModel(), Terminal));
            InsertItem(5, null);
            // AllowedAccounts takes the expert data as it is, while EmailSend receives it cast
            // with as, which yields null when the data is not ExpertData.
            InsertItem(6, new AllowedAccounts(Terminal.ExpertData));
            InsertItem(7, null);
            InsertItem(8, new EmailSend(Terminal.ExpertData as ExpertData));
        }

        protected override void InitReceiver()
        {
            base.InitReceiver();

            // These are the same inserts at the same indexes as in InitSource, so a change to
            // either layout has to be mirrored in the other.
            InsertItem(3, new WelroTor.Lib.UI.Controls.PathsBox.PathsBox(new MtPathsBoxViewModel(), Terminal));
            InsertItem(5, null);
            InsertItem(6, new AllowedAccounts(Terminal.ExpertData));
            InsertItem(7, null);
            InsertItem(8, new EmailSend(Terminal.ExpertData as ExpertData));
        }

    }

}
