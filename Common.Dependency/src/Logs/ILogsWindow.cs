/*
 * A log window that receives its view model through InitContext.
 */
namespace Common.Dependency.Logs
{
    public interface ILogsWindow
    {
        void InitContext(ILogsWindowViewModel context);
    }
}
