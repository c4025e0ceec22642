using System.Windows;
using Common.Constants;

namespace WelroTor.App
{
    /// <summary>
    /// The program's main window.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            Title = Const.WELROTOR;
        }
    }
}
