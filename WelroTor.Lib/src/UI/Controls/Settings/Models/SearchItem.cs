/*
 * Immutable search tag: a text to match and the owning type, both set once in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.TabButton;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;

namespace WelroTor.Lib.UI.Controls.Settings.Models
{
	public class SearchItem
	{
		public Type Type { get; }
		public string Text { get; }

		public SearchItem(Type type, string text)
		{
			Type = type;
			Text = text;
		}
	}
}
