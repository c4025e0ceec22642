/*
 * Manages settings templates under a folder path: saves one under a name from expert data, lists
 * all templates or those of one platform and expert type, deletes by name, platform and type, and
 * maps expert data to an IExpertData result through Emptify.
 */
using System.Collections.Generic;

using Common.Dependency.Data;
using Common.Primitives.Enums;

namespace Common.Dependency.Templates
{
    public interface ISettingsTemplateService
    {
        string TemplateFolderPath { get; }

        void DeleteTemplateFile(string templateName, TradingPlatform platform, EaType expertType);

        List<ISettingsTemplateConfig> GetTemplateByType(TradingPlatform platform, EaType expertType);

        List<ISettingsTemplateConfig> GetAllTemplate();

        ISettingsTemplateConfig Save(string templateName, IExpertData expert);

        IExpertData Emptify(IExpertData expert);
    }
}
