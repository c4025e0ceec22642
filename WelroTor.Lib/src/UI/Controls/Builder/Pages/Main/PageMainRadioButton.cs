/*
 * Main-page radio choices; DefaultCopying is value zero and the default.
 */
namespace WelroTor.Lib.UI.Controls.Builder.Pages.Main
{
    public enum PageMainRadioButton
    {
        DefaultCopying,
        ConfigureCustomCopying,
        LoadFromAnotherAccount,
        LoadTemplate
    }
}
