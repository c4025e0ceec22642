/*
 * Builder pages; None is value zero and therefore the default.
 */
namespace WelroTor.Lib.UI.Controls.Builder
{
    public enum BuilderPage
    {
        None,
        Main,
        Connections
    }
}
