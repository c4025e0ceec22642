namespace WelroTor.Lib.UI.Controls.Image.Icons
{
    /// <summary>
    /// Key of the "show more" (plus) icon in ShowMore.xaml.
    /// </summary>
    public class ShowMore
    {
    }
}
