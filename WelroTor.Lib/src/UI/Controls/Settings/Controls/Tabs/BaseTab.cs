/*
 * Abstract base control for a settings tab. It reaches its view model through DataContext and
 * offers static helpers that turn a type's localized strings into search tags, fetch an image
 * resource by key and reject unsupported platforms.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Common.Dependency;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs
{
	/// <summary>
	///     Логика взаимодействия для BaseTab.xaml
	/// </summary>
	public abstract partial class BaseTab : UserControl, ISettingTab
	{
		/// <summary>
		/// Null when DataContext is unset or is not a BaseTabViewModel.
		/// </summary>
		public BaseTabViewModel BaseContext => DataContext as BaseTabViewModel;

		public static List<SearchItem> GetTags(Type type)
		{
			return Helpers.ParseTags(type);
		}

		protected BaseTab()
		{
			this.InitComponent();
		}

		public static System.Windows.Media.ImageSource GetIcon(string key)
		{
			return Host.Resources[key] as System.Windows.Media.ImageSource;
		}

		protected static List<SearchItem> ErrorPlatform(string className, PlatformType type)
		{
			// Always throws, so no list is ever returned.
			throw new NotSupportedException($"{className} : {type}");
		}
	}
}
