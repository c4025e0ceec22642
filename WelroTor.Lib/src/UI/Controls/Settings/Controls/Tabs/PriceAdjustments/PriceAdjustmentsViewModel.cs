/*
 * Settings view model for the price adjustments tab, which only has content for a Receiver.
 * GetTags adds the wait better price tags for that role, and InitReceiver lists the
 * WaitBetterPrice control under a title and separator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.WaitBetterPrice;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.PriceAdjustments
{
	public class PriceAdjustmentsViewModel : BaseTabViewModel
	{
		public static List<SearchItem> GetTags(Type rootType, RoleType type)
		{
			var tags = Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType);

			// A Source or any other role gets only the tab's own tags.
			Helpers.AddRangesMore(tags, new[]
			{
				type switch
				{
					RoleType.Receiver => new[] {WaitBetterPrice.GetTags(RoleType.None)},
					_ => Array.Empty<List<SearchItem>>(),
				}
			});

			return tags;
		}

		public PriceAdjustmentsViewModel(TerminalViewModel terminal) : base(terminal)
		{
		}

		/// <summary>
		/// InitSource is not overridden, so for a Source both SettingCollection and Settings stay
		/// null.
		/// </summary>
		protected override void InitReceiver()
		{
			SettingCollection = new ObservableCollection<UserControl>
			{
				new Title(),
				new Separator(),
				new WaitBetterPrice((Terminal.ExpertData as Data.Expert.Receiver.BaseReceiverData)!),
			};
		}
	}
}
