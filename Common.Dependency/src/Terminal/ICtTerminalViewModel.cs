/*
 * Start runs asynchronously and returns a bool; Stop runs synchronously with an optional
 * notification string.
 */
using System.Threading.Tasks;

namespace Common.Dependency.Terminal
{
    public interface ICtTerminalViewModel
    {
        void Stop(string notification = null);

        Task<bool> Start();
    }
}
