/*
 * Log view model whose UpdateSettings takes expert data and returns a bool.
 */
using Common.Dependency.Data;

namespace Common.Dependency.Logs
{
    public interface ILogsWindowViewModel
    {
        bool UpdateSettings(IExpertData data);
    }
}
