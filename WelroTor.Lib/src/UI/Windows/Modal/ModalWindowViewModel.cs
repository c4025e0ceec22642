using System.Windows.Media;

namespace WelroTor.Lib.UI.Windows.Modal
{
    /// <summary>
    /// The colours of a modal window's frame and header; the content may change them.
    /// </summary>
    public class ModalWindowViewModel : BaseViewModel
    {
        public SolidColorBrush BorderColorProperty { get; } = new SolidColorBrush(Colors.Gray);
        public SolidColorBrush HeaderColorProperty { get; } = new SolidColorBrush(Colors.White);
        public SolidColorBrush IconColorProperty { get; } = new SolidColorBrush(Colors.Gray);
        public SolidColorBrush TitleColorProperty { get; } = new SolidColorBrush(Colors.Black);
        public SolidColorBrush ExitColorProperty { get; } = new SolidColorBrush(Colors.Gray);
    }
}
