/*
 * Registers the library's order, installation, config and info-reading services in a dependency
 * injection container during host setup.
 */
using Common.Dependency;
using Common.Dependency.Data;
using Common.Dependency.MtInstallation;
using MetaTrader.Lib.Data;
using MetaTrader.Lib.Services.Installation;
using MetaTrader.Lib.Services.Installation.Actions.Config;
using MetaTrader.Lib.Services.Orders;
using Microsoft.Extensions.Hosting;

using Microsoft.Extensions.DependencyInjection;

namespace MetaTrader.Lib;

public static class MtHostExtensions {
    public static void ConfigureServices(HostBuilderContext host, IServiceCollection services) {
        // Registered by concrete type, so consumers must ask for MtOrdersService itself rather
        // than an interface.
        services.AddTransient<MtOrdersService>();

        // Singleton, so every resolution shares one installation service instance, unlike the
        // transient registrations here, which each create a new instance.
        services.AddSingleton<IMtInstallationService, MtInstallationService>();
        services.AddTransient<IConfigRemoveAction, ConfigRemoveAction>();
        services.AddTransient<IConfigSourceWriter, ConfigSourceWriter>();

        services.AddTransient<IMtInfoReader, MtInfoReader>();
    }
}
