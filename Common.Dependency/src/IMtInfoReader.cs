/*
 * Refreshes the given expert data through a single Update call.
 */
using Common.Dependency.Data;

namespace Common.Dependency
{
    public interface IMtInfoReader
    {
        void Update(IExpertData data);
    }
}
