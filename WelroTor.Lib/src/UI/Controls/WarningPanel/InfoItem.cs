using System.Windows;

namespace WelroTor.Lib.UI.Controls.WarningPanel
{
    /// <summary>
    /// One message of a warning panel; Visibility shows or hides its warning mark.
    /// </summary>
    public class InfoItem
    {
        public string Text { get; }
        public Visibility Visibility { get; }

        public InfoItem(string text, Visibility visibilityu)
        {
            Text = text;
            Visibility = visibilityu;
        }
    }
}
