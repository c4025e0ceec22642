/*
 * A connection switch control that exposes its view model through a read-only Context.
 */
using Common.Dependency.Terminal;

namespace Common.Dependency.ConnectionSwitch
{
    public interface IConnectionSwitch
    {
        IConnectionSwitchViewModel Context { get; }
    }
}
