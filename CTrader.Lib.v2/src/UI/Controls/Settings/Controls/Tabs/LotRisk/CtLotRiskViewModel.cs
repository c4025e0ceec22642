/*
 * Gives receiver terminals a custom lot size control on the lot and risk tab, and adds that
 * control's search tags for receivers only. The remaining tags come from the base tab and this
 * class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Primitives.Enums;
using CTrader.Lib.v2.UI.Controls.Settings.Controls.SettingControls.CtCustomLotSize;
using CTrader.Lib.v2.UI.Controls.Terminal;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace CTrader.Lib.v2.UI.Controls.Settings.Controls.Tabs.LotRisk
{
  public class CtLotRiskViewModel : LotRiskViewModel
  {
    public static List<SearchItem> GetTags(Type rootType, RoleType type)
    {
      var parrentType = MethodBase.GetCurrentMethod()?.DeclaringType;

      var result = Helpers.GetTagsByType(parrentType?.BaseType, rootType, type);
      result.AddRange(Helpers.ParseTags(rootType, parrentType));

      // Only Receiver adds the custom lot size tags, matching the InitReceiver override; other
      // roles add an empty array.
      Helpers.AddRanges(result,
        type == RoleType.Receiver ? new[] { CtCustomLotSize.GetTags(default(RoleType)) } : Array.Empty<List<SearchItem>>());

      return result;
    }

    public CtLotRiskViewModel(CtTerminalViewModel terminal): base(terminal)
    {
    }

    protected override void InitReceiver()
    {
      base.InitReceiver();
      InsertItem(2, new CtCustomLotSize(Terminal.ExpertData as CtReceiverData));
      InsertItem(3, null);
    }
  }
}
