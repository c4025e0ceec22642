/*
 * Base view model for one settings tab bound to a terminal. The constructor stores the terminal
 * and dispatches on its role to InitSource or InitReceiver, which subclasses override to fill
 * SettingCollection. It then takes Settings from that collection. Tab visibility follows the tab
 * button state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.TabButton;
using WelroTor.Lib.UI.Controls.Terminal;
using Separator = WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.Separator;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs
{
	public abstract class BaseTabViewModel : BaseViewModel
	{
		private Visibility _tabVisibilityProperty;
		private string _titleProperty;

		public TerminalViewModel Terminal { get; protected set; }
		public ObservableCollection<UserControl> SettingCollection { get; set; }
		public List<ISettingControl> Settings { get; set; }

		protected BaseTabViewModel(TerminalViewModel terminal)
		{
			// Set before InitSettings because the subclass overrides read Terminal.ExpertData.
			Terminal = terminal;
			InitSettings(terminal.Type);
			// Holds only the items that implement ISettingControl, taken at construction. It stays
			// null when the role has no override and SettingCollection was never set, and later
			// InsertItem calls do not change it.
			Settings = SettingCollection?.OfType<ISettingControl>().ToList();
		}

		protected void InitSettings(RoleType type)
		{
			switch (type)
			{
				case RoleType.Source:
					InitSource();
					break;
				case RoleType.Receiver:
					InitReceiver();
					break;
				case RoleType.None:
				// None or any other value throws, so the terminal's role must be Source or
				// Receiver.
				default: throw new NotSupportedException($"Terminal.Type - {type}");
			}
		}

		protected virtual void InitSource()
		{
		}

		protected virtual void InitReceiver()
		{
		}

		public virtual void StateChangedHandler(TabButtonState state)
		{
			// Any other state keeps the current visibility.
			TabVisibilityProperty = state switch
			{
				TabButtonState.Inactive => Visibility.Collapsed,
				TabButtonState.Active => Visibility.Visible,
				_ => TabVisibilityProperty,
			};
		}

		protected void InsertItem(int index, UserControl control = null)
		{
			// A null control inserts a new Separator at index. SettingCollection must already
			// exist.
			SettingCollection.Insert(index, control ?? new Separator());
		}

		public Visibility TabVisibilityProperty
		{
			get => _tabVisibilityProperty;
			set => Set(ref _tabVisibilityProperty, value);
		}

		public string TitleProperty
		{
			get => _titleProperty;
			set => Set(ref _titleProperty, value);
		}
	}
}
