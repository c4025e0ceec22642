/*
 * Registers the library's services in the host's dependency-injection container. ConfigureServices
 * takes the (HostBuilderContext, IServiceCollection) pair that a host builder's ConfigureServices
 * callback expects, so it can be passed there as a method group; the context argument is not read.
 */
using Common.Dependency.Configs;
using Common.Dependency.LogDatabase;
using Common.Dependency.Registration;
using Common.Dependency.Registry;
using Common.Dependency.Settings;
using Common.Dependency.Templates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using WelroTor.Lib.Services.Configs;
using WelroTor.Lib.Services.Configs.SettingsTemplate;
using WelroTor.Lib.Services.LogDatabase;
using WelroTor.Lib.Services.Registration;
using WelroTor.Lib.Services.Registry;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Controls.TemplateSupport;
using WelroTor.Lib.UI.Controls.Settings;

namespace WelroTor.Lib
{
    public static class WtHostExtensions
    {
        public static void ConfigureServices(HostBuilderContext host, IServiceCollection services)
        {
            // One instance each for the host's lifetime: the configs, registry and log database
            // are shared by every consumer.
            services.AddSingleton<IConfigurationService, ConfigurationService>();
            services.AddSingleton<IRegistryService, RegistryService>();
            services.AddSingleton<IRegistrationService, RegistrationService>();
            services.AddSingleton<ISettingsTemplateService, SettingsTemplateService>();
            services.AddSingleton<ILogDbService, LogDbService>();
            // IMtConnect is bound to MtHttpMessageService, also as one instance shared by every
            // consumer.
            services.AddSingleton<Copier2Common.IMtConnect, Copier2Common.MtHttpMessageService>();
            // A new view (and input) for each window that shows one.
            services.AddTransient<ISettingsWindow, SettingsWindow>();
            // Registered by its own class with no interface, so consumers ask for
            // TemplateSupportService itself and get a new instance each time.
            services.AddTransient<TemplateSupportService>();
        }
    }
}
