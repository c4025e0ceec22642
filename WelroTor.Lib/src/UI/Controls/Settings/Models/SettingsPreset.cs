/*
 * Applies the settings modal's header, icon, title and exit colors by setting the Color of brushes
 * already held by the modal's context, so those brushes must exist first.
 */
using System.Windows.Media;
using WelroTor.Lib.UI.Windows.Modal;
using Color = System.Windows.Media.Color;

namespace WelroTor.Lib.UI.Controls.Settings.Models
{
	public static class SettingsPreset
	{
		public static void SetStyle(ModalWindow modal)
		{
			modal.Context.HeaderColorProperty.Color = Color.FromRgb(81, 176, 255);
			modal.Context.IconColorProperty.Color = Color.FromRgb(41, 103, 152);
			modal.Context.TitleColorProperty.Color = Color.FromRgb(255, 255, 255);
			modal.Context.ExitColorProperty.Color = Color.FromRgb(255, 255, 255);
		}
	}
}
