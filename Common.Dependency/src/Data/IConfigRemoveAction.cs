/*
 * An expert action that can also remove settings for the given expert data.
 */
namespace Common.Dependency.Data
{
    public interface IConfigRemoveAction : IConfigExpertAction
    {
        void RemoveSettings(IExpertData expertData);
    }
}
