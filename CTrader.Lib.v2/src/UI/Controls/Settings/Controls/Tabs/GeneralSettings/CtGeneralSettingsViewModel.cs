/*
 * Adds an email-notification control to the general settings tab for source and receiver
 * terminals, and reports the search tags those controls contribute. Tags come from the base tab,
 * this class and, for those roles, the notification control.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Primitives.Enums;
using CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtCustomLotSize;
using CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtEmailNotifications;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.GeneralSettings
{
  public class CtGeneralSettingsViewModel: GeneralSettingsViewModel
  {
    public static List<SearchItem> GetTags(Type rootType, RoleType type)
    {
      // Reflection yields this class, so BaseType below is the base settings tab.
      var parrentType = MethodBase.GetCurrentMethod()?.DeclaringType;

      var result = Helpers.GetTagsByType(parrentType?.BaseType, rootType, type);
      result.AddRange(Helpers.ParseTags(rootType, parrentType));

      // Source and Receiver add the notification control's tags; any other role passes an empty
      // array and adds nothing.
      Helpers.AddRanges(result,
        type == RoleType.Source || type == RoleType.Receiver ? new[] { CtEmailNotifications.GetTags(default(RoleType)) } : Array.Empty<List<SearchItem>>());

      return result;
    }
    
    public CtGeneralSettingsViewModel(TerminalViewModel terminal) :base(terminal)
    { }

    protected override void InitSource()
    {
      base.InitSource();
      // Runs after base setup so the entries land in the list it built: slot 4 gets null and slot
      // 5 the control.
      InsertItem(4, null);
      InsertItem(5, new CtEmailNotifications(Terminal.ExpertData as ExpertData));
    }

    protected override void InitReceiver()
    {
      base.InitReceiver();
      InsertItem(4, null);
      InsertItem(5, new CtEmailNotifications(Terminal.ExpertData as ExpertData));
    }
  }
}
