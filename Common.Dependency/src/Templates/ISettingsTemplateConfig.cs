/*
 * A named settings template holding its expert data and a path string.
 */
using Common.Dependency.Data;

namespace Common.Dependency.Templates
{
    public interface ISettingsTemplateConfig
    {
        string Name { get; set; }

        IExpertData IExpertData { get; set; }

        string Path { get; set; }
    }
}
