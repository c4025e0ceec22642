using System.Windows.Controls;

namespace CTrader.Lib.v2.UI.Controls.StopStartButton
{
    /// <summary>
    /// The start/stop button in a cTrader terminal's notification panel; it binds to the
    /// terminal's CtTerminalViewModel.
    /// </summary>
    public partial class StopStartButton : UserControl
    {
        public StopStartButton()
        {
            InitializeComponent();
        }
    }
}
