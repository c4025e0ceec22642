/*
 * A terminal view that exposes its view model through a read-only Context.
 */
namespace Common.Dependency.Terminal
{
    public interface ITerminal
    {
        ITerminalViewModel Context { get; }
    }
}
