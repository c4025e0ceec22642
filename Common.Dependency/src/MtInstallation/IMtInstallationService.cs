/*
 * Applies the scheme for one expert's data; isAutoStart must be given, and showing messages is off
 * by default.
 */
using Common.Dependency.Data;

using Microsoft.Extensions.Hosting;

namespace Common.Dependency.MtInstallation
{
    public interface IMtInstallationService
    {
        void ApplyScheme(IExpertData data, bool isAutoStart, bool showMessages = false);
    }
}
