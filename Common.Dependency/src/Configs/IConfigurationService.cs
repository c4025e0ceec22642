/*
 * Exposes the app config and the schema config through read-only properties.
 */
namespace Common.Dependency.Configs
{
    public interface IConfigurationService
    {
        IAppConfig AppConfig { get; }

        ISchemaConfig SchemaConfig { get; }
    }
}
