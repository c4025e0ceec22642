/*
 * Events a terminal raises so an arrow layer can redraw, highlight, add or remove the arrows
 * joining two terminal view models.
 */
using System;

using Common.Dependency.Terminal;

namespace Common.Dependency.Arrow
{
    public interface IArrowEventSupport
    {
        event Action<bool> RedrawArrowEvent;

        event Action<ITerminalViewModel> HighlightsArrowEvent;

        event Action<ITerminalViewModel, ITerminalViewModel, bool> AddArrowEvent;

        event Action<ITerminalViewModel, ITerminalViewModel, bool> RemoveArrowEvent;
    }
}
