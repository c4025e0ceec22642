/*
 * Events raised by a schema view for terminal hover, selection and deletion (deletion adds a bool
 * flag), and for changes in navigation-button enablement.
 */
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Terminal;
using System;

namespace WelroTor.Lib.UI.Controls.Schema
{
    public interface ISchemaEventSupport
    {
        event Action<TerminalViewModel>? HoverStateChangedEvent;
        event Action<TerminalViewModel>? SelectedTerminalEvent;
        event Action<TerminalViewModel, bool>? DeleteTerminalEvent;
        event Action<NavButtonType> NavButtonEnableChangedEvent;
    }
}
