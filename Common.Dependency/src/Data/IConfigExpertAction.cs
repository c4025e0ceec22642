/*
 * A configuration step on expert data that runs when PerformAction is called.
 */
namespace Common.Dependency.Data
{
    public interface IConfigExpertAction
    {
        void PerformAction();
    }
}
