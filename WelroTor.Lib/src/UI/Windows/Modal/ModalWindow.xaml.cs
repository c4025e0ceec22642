using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Dependency;
using WelroTor.Lib.UI.Controls.InfoBox;
using WelroTor.Lib.UI.Windows.Modal.Models;

namespace WelroTor.Lib.UI.Windows.Modal
{
    /// <summary>
    /// A window that shows one control over the program's window until it is closed.
    /// </summary>
    public partial class ModalWindow : Window
    {
        public ModalWindowViewModel Context { get; }

        public ModalWindow(UserControl content, string title = null)
        {
            InitializeComponent();
            DataContext = Context = new ModalWindowViewModel();
            Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != this) ?? Application.Current?.MainWindow;
            if (title != null)
                Title = title;
            ContentHost.Content = content;
            (content as IModalControl)?.Preset(this, content);
        }

        /// <summary>
        /// Shows the content and waits; true when it was closed with DialogResult true.
        /// </summary>
        public static bool ShowDialog(UserControl content, string title = null) =>
            Host.Dispatcher.Invoke(() => new ModalWindow(content, title).ShowDialog() == true);

        public static void Show(UserControl content, string title = null) =>
            Host.Dispatcher.Invoke(() => new ModalWindow(content, title).Show());

        /// <summary>
        /// Shows a message, with an optional note under it, and waits for OK.
        /// </summary>
        public static void ShowInfo(string message, string note = null) =>
            Host.Dispatcher.Invoke(() => ShowDialog(new InfoBox(message, note)));

        private void OnHeaderMouseDown(object sender, MouseButtonEventArgs e) => DragMove();
    }

    /// <summary>
    /// A modal window that keeps the exact answer of its content.
    /// </summary>
    public class ModalWindowResult<T> : ModalWindow
    {
        public T Result { get; set; }

        public ModalWindowResult(UserControl content, string title = null) : base(content, title)
        {
        }
    }
}
