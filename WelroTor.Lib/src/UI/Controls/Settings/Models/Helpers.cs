/*
 * Static helpers for the settings screens. They call a type's public static GetTags by reflection,
 * merge tag lists and parse localized strings into search tags. They also give typed access to a
 * terminal's expert data, keep a bool array in step with checkboxes and start a background color
 * animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Common.Dependency.Terminal;
using Common.Localization;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using MoreLinq.Extensions;
using Color = System.Windows.Media.Color;

namespace WelroTor.Lib.UI.Controls.Settings.Models
{
	public static class Helpers
	{
		public static List<SearchItem> GetTagsByType(Type type, params object[] parameters)
		{
			// Returns null when there is no public static GetTags. Invoke throws if parameters do
			// not fit its signature.
			MethodInfo method = type.GetMethod("GetTags", BindingFlags.Static | BindingFlags.Public);
			return (List<SearchItem>) method?.Invoke(null, parameters);
		}

		public static void AddRanges(this List<SearchItem> thisSet, List<SearchItem>[] otherSets)
		{
			otherSets.ForEach(thisSet.AddRange);
		}

		public static void AddRangesMore(this List<SearchItem> thisSet, params List<SearchItem>[][] otherSets)
		{
			// Flattens two levels in order. For example, {{a, b}, {c}} appends a, b, then c.
			otherSets.ForEach(arr => arr.ForEach(thisSet.AddRange));
		}

		public static List<SearchItem> ParseTags(params Type[] types)
		{
			List<SearchItem> items = new List<SearchItem>();
			// The first type owns every item, even if it is skipped below. An empty array gives an
			// empty list.
			Type owner = types.FirstOrDefault();
			if (types.Length > 1)
			{
				if (types[0].GetInterfaces().Any(i => i == typeof(ISettingTab))) types = types.Skip(1).ToArray();
			}

			foreach (Type type in types)
			{
				// Each localized item becomes lower-case trimmed text, so "  Auto Start " becomes
				// "auto start".
				LocalizationNode.GetItems(type)
					.Select(i => i.ToString().ToLower().Trim())
					.ForEach(text => items.Add(new(owner, text)));
			}

			return items;
		}

		public static T GetData<T>(this ITerminalViewModel terminal) where T : ExpertData
		{
			// Throws for a null ExpertData as well as for another type.
			if (!(terminal.ExpertData is T expertData))
			{
				throw new NotSupportedException($"ExpertData is not {typeof(T)}");
			}

			return expertData;
		}

		public static bool[] GetEnabledList(CheckboxViewModel[] cbContexts, Action<string> propChangedHandler, string propName = "EnabledList")
		{
			var enabledList = new bool[cbContexts.Length];
			for (int i = 0; i < cbContexts.Length; i++)
			{
				enabledList[i] = cbContexts[i].IsCheckedEnabledProperty;
				// Copied per iteration because a lambda capturing i would see its final value,
				// cbContexts.Length, and write out of range.
				int index = i;
				cbContexts[i].CheckedEnabledChanged += value =>
				{
					// The handler writes into the returned array, so its holders see later
					// checkbox changes before propName is reported.
					enabledList[index] = value;
					propChangedHandler.Invoke(propName);
				};
			}

			return enabledList;
		}

		public static void StartAnimation(System.Windows.Controls.UserControl control, ColorAnimation animation)
		{
			// Creates a transparent brush only when the control has no background to animate.
			control.Background ??= new SolidColorBrush(Colors.Transparent);
			control.Background.BeginAnimation(SolidColorBrush.ColorProperty, animation);
		}
	}
}
