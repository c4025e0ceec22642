/*
 * WPF terminal control for cTrader that takes its view model as DataContext and installs a
 * start/stop button as its notification button.
 */
using WelroTor.Lib.UI.Controls.Terminal;
using CTrader.Lib.v2.UI.Controls.StopStartButton;

namespace CTrader.Lib.v2.UI.Controls.Terminal
{
    public class CtTerminal : WelroTor.Lib.UI.Controls.Terminal.Terminal
    {
        public new CtTerminalViewModel Context => DataContext as CtTerminalViewModel;

        public CtTerminal(CtTerminalViewModel context)
        {
            DataContext = context;
            InitNotificationButton(new StopStartButton.StopStartButton());
        }
    }
}
