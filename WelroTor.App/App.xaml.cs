using System.Windows;
using Common.Constants;
using Common.Dependency.Configs;
using Common.Dependency.Main;
using Common.Dependency.Orders;
using Common.Dependency.Schema;
using Common.Dependency.Sorting;
using Common.Localization;
using Common.Logger;
using CTrader.Lib.v2;
using MetaTrader.Lib;
using MetaTrader.Lib.Services.Orders;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Updater.Lib;
using Updater.Lib.UI.Windows.Update;
using WelroTor.App.Orders;
using WelroTor.App.Schema;
using WelroTor.App.Sorting;
using WelroTor.Lib;
using WelroTor.Lib.Copier2Common;

namespace WelroTor.App
{
    /// <summary>
    /// The program's start: builds the host with every library's services and the program's own,
    /// hands it to Common.Dependency.Host, starts the logger, applies the language, opens the main
    /// window, checks the trial, loads the scheme, starts the EA message listener, then clears a
    /// previous update's leftover and offers a newer version.
    /// </summary>
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder(e.Args)
                .ConfigureServices(WtHostExtensions.ConfigureServices)
                .ConfigureServices(MtHostExtensions.ConfigureServices)
                .ConfigureServices(CtHostExtensions.ConfigureServices)
                .ConfigureServices(ConfigureServices)
                .Build();

            Common.Dependency.Host.Init(host);
            Common.Dependency.Host.Dispatcher = Dispatcher;
            Common.Dependency.Host.Resources = Resources;

            Logger.Init(ConstPatterns.LogCopier);

            var configuration = Common.Dependency.Host.GetService<IConfigurationService>();
            LocalizationResource.UpdateView(configuration.AppConfig.Language);

            var mainWindow = Common.Dependency.Host.GetService<MainWindow>();
            MainWindow = mainWindow;
            MainWindow.Show();

            // The trial check runs before the scheme loads, so that a trial's limits hold for it.
            mainWindow.CheckTrial();
            if (mainWindow.IsTrialOver)
                return;
            Common.Dependency.Host.GetService<ISchemaViewModel>().LoadSchema(Common.Primitives.Enums.SchemaSaveLoadMode.Auto);
            mainWindow.SelectSortChoices();

            Common.Dependency.Host.GetService<MtOrdersService>().Start();
            _ = Common.Dependency.Host.GetService<IMtConnect>().Start();

            UpdateCleaner.Clear();
            var update = await WelroTor.Lib.Extensions.TryFuncNotNullAsync(UpdateChecker.CheckAsync, "Update check failed");
            if (update != null && !configuration.AppConfig.DontShowUpdate)
                new UpdateWindow(update.Version, update.Priority, update.Description).Show();
        }

        /// <summary>
        /// The program's own parts that the libraries resolve.
        /// </summary>
        private static void ConfigureServices(HostBuilderContext host, IServiceCollection services)
        {
            services.AddSingleton<ISchemaViewModel, SchemaViewModel>();
            services.AddSingleton<ISortService, SortService>();
            services.AddSingleton<IOpenOrdersViewModel, OpenOrdersViewModel>();
            services.AddSingleton<IHistoryOrdersViewModel, HistoryOrdersViewModel>();
            services.AddSingleton<MainWindow>();
            services.AddSingleton<IMainWindowViewModel>(s => s.GetRequiredService<MainWindow>());
        }
    }
}
