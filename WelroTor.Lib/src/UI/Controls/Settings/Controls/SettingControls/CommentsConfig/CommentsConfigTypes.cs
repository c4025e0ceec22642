/*
 * Six comment-handling choices; None is zero, so it is the default.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentsConfig
{
    public enum CommentsConfigTypes
    {
        None,
        Number,
        Original,
        Replace,
        Empty,
        Magic
    }
}
