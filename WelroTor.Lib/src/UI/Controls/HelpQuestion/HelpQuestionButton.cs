using System.Windows.Controls.Primitives;

namespace WelroTor.Lib.UI.Controls.HelpQuestion
{
    /// <summary>
    /// The "?" button of a help question; while it is checked the help text is shown.
    /// </summary>
    public class HelpQuestionButton : ToggleButton
    {
        public HelpQuestionButton()
        {
            Content = "?";
            Padding = new System.Windows.Thickness(4, 0, 4, 0);
        }
    }
}
