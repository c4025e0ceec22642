/*
 * Settings-apply modes; Auto is value zero, so it is the default.
 */
namespace WelroTor.Lib.UI.Controls.Builder.Pages.Main.Services
{
    public enum ApplySettingsMode
    {
        Auto,
        Manually
    }
}
