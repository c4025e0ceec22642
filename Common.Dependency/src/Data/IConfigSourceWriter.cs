/*
 * An expert action whose source expert is set through WithSourceExpert, which returns the action
 * to run.
 */
namespace Common.Dependency.Data
{
    public interface IConfigSourceWriter : IConfigExpertAction
    {
        IConfigExpertAction WithSourceExpert(IExpertData data);
    }
}
