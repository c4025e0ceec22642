/*
 * Settings view model for the general tab. GetTags builds the tab's search tags from localized
 * strings and adds the tags of the account name and auto start controls. It also adds label
 * message tags for a Source or copy orders tags for a Receiver. The Init overrides build the
 * matching control list for each role, framed by a title and separators.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.AutoStart;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyOrders;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.LabelMessage;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.GeneralSettings
{
	public class GeneralSettingsViewModel : BaseTabViewModel
	{
		public static List<SearchItem> GetTags(Type rootType, RoleType type)
		{
			// Every tag gets rootType as owner. If rootType implements ISettingTab, only this
			// class's strings are parsed; otherwise rootType's strings come first, then this
			// class's.
			var tags = Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType);

			// Child tags are always requested with RoleType.None. Any other role adds only the
			// shared pair.
			Helpers.AddRangesMore(tags, new[]
			{
				new[]
				{
					AccountName.AccountName.GetTags(RoleType.None),
					AutoStart.GetTags(RoleType.None),
				},
				type switch
				{
					RoleType.Source => new[] {LabelMessage.GetTags(RoleType.None)},
					RoleType.Receiver => new[] {CopyOrders.GetTags(RoleType.None)},
					_ => Array.Empty<List<SearchItem>>(),
				}
			});

			return tags;
		}

		public GeneralSettingsViewModel(TerminalViewModel terminal) : base(terminal)
		{
		}

		protected override void InitSource()
		{
			SettingCollection = new ObservableCollection<UserControl>
			{
				new Title(),
				new Separator(),
				new AccountName.AccountName(),
				new LabelMessage(Terminal.ExpertData.CommentToReceiverInfo),
				new Separator(),
				new AutoStart(Terminal.ExpertData),
			};
		}

		protected override void InitReceiver()
		{
			// The explicit cast throws InvalidCastException if ExpertData is not BaseReceiverData.
			SettingCollection = new ObservableCollection<UserControl>
			{
				new Title(),
				new Separator(),
				new AccountName.AccountName(),
				new CopyOrders(((Data.Expert.Receiver.BaseReceiverData)Terminal.ExpertData).ExpirationTime),
				new Separator(),
				new AutoStart(Terminal.ExpertData),
			};
		}
	}
}
