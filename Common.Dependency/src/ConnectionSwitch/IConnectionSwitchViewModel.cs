/*
 * State of one connection toggle: Owner and Target are settable while Source and Receiver are
 * read-only, with checked, awaiting-apply and text state and three methods that set configure,
 * connect or disconnect state.
 */
using Common.Dependency.Terminal;

namespace Common.Dependency.ConnectionSwitch
{
    public interface IConnectionSwitchViewModel
    {
        ITerminalViewModel Owner { get; set; }

        ITerminalViewModel Target { get; set; }

        ITerminalViewModel Source { get; }

        ITerminalViewModel Receiver { get; }

        bool IsChecked { get; set; }

        bool IsAwaitingApplySetting { get; }

        string TextValue { get; set; }

        void ConfigureState();

        void ConnectState(bool isWaitStyle = false);

        void DisconnectState(bool isWaitStyle = false);
    }
}
