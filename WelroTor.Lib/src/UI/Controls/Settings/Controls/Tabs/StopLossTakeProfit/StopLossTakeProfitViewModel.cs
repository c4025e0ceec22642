/*
 * Settings view model for the stop loss and take profit tab, filled only for a Receiver. GetTags
 * adds the AdjustSltp tags for that role, and InitReceiver shows the AdjustSltp control under a
 * title and separator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AdjustSltp;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.StopLossTakeProfit
{
	public class StopLossTakeProfitViewModel : BaseTabViewModel
	{
		public static List<SearchItem> GetTags(Type rootType, RoleType type)
		{
			var tags = Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType);

			// Roles other than Receiver get only the tab's own tags.
			Helpers.AddRangesMore(tags, new[]
			{
				type switch
				{
					RoleType.Receiver => new[]
					{
						AdjustSltp.GetTags(RoleType.None),
					},
					_ => Array.Empty<List<SearchItem>>(),
				}
			});

			return tags;
		}

		public StopLossTakeProfitViewModel(TerminalViewModel terminal) : base(terminal)
		{
		}

		/// <summary>
		/// InitSource is not overridden, so a Source tab keeps SettingCollection and Settings null.
		/// The as cast passes null if ExpertData is not BaseReceiverData.
		/// </summary>
		protected override void InitReceiver()
		{
			SettingCollection = new ObservableCollection<UserControl>
			{
				new Title(),
				new Separator(),
				new AdjustSltp((Terminal.ExpertData as Data.Expert.Receiver.BaseReceiverData)!),
			};
		}
	}
}
