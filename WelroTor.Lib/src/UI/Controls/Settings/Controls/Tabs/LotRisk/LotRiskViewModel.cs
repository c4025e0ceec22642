/*
 * Settings view model for the lot and risk tab. GetTags parses the tab's localized strings and
 * adds multiply lot size tags for a Source, or consider leverage and currency lot size tags for a
 * Receiver. Each Init override builds the role's controls under a title and separator and hands
 * them the expert data cast to the role's data type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.ConsiderLeverage;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CurrencyLotSize;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MultiplyLotSize;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.LotRisk
{
	public class LotRiskViewModel : BaseTabViewModel
	{
		public static List<SearchItem> GetTags(Type rootType, RoleType type)
		{
			// Tags are owned by rootType, and rootType's own strings are skipped when it
			// implements ISettingTab.
			var tags = Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType);

			Helpers.AddRangesMore(tags, new[]
			{
				type switch
				{
					RoleType.Source => new[] {MultiplyLotSize.GetTags(RoleType.None)},
					RoleType.Receiver => new[]
					{
						ConsiderLeverage.GetTags(RoleType.None),
						CurrencyLotSize.GetTags(RoleType.None),
					},
					_ => Array.Empty<List<SearchItem>>(),
				}
			});

			return tags;
		}

		public LotRiskViewModel(TerminalViewModel terminal) : base(terminal)
		{
		}

		protected override void InitSource()
		{
			// The ! only silences the nullable warning. If ExpertData is not BaseSourceData, the
			// as cast gives null and MultiplyLotSize receives null.
			SettingCollection = new ObservableCollection<UserControl>
			{
				new Title(),
				new Separator(),
				new MultiplyLotSize((Terminal.ExpertData as Data.Expert.Source.BaseSourceData)!, Terminal.GetAnotherTypeTerminals()),
			};
		}

		protected override void InitReceiver()
		{
			// Both controls receive the same cast result, which is null if ExpertData is not
			// BaseReceiverData.
			SettingCollection = new ObservableCollection<UserControl>
			{
				new Title(),
				new Separator(),
				new ConsiderLeverage((Terminal.ExpertData as Data.Expert.Receiver.BaseReceiverData)!),
				new CurrencyLotSize((Terminal.ExpertData as Data.Expert.Receiver.BaseReceiverData)!),
			};
		}
	}
}
