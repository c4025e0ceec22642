/*
 * Sets up configuration at construction. It makes sure the configs folder exists, creates the app
 * config and loads it from its file, and creates the schema config with an empty expert list
 * without loading it.
 */
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Logger;

namespace WelroTor.Lib.Services.Configs
{
  public class ConfigurationService : IConfigurationService
  {
    public IAppConfig AppConfig { get; }
    public ISchemaConfig SchemaConfig { get; }

    public ConfigurationService()
    {
      CheckFolder();

      AppConfig = new App.AppConfig();
      AppConfig.Deserialize();

      SchemaConfig = new Schema.SchemaConfig();
    }

    public static void CheckFolder()
    {
      Utils.CreateDirIfNotExist(Const.GetPath[ConstPath.AllConfigs]);
    }
  }
}
