/*
 * Paths box service modes; Building is value zero and the default.
 */
namespace WelroTor.Lib.UI.Controls.PathsBox.Services
{
    public enum PathsBoxServiceMode
    {
        Building,
        Settings
    }
}
