using System.Windows;
using Common.Constants;
using Common.Dependency.Configs;
using Common.Logger;
using Updater.Lib;
using Updater.Lib.UI.Windows.Update;
using CTrader.Lib.v2;
using WelroTor.Lib;
using MetaTrader.Lib;

namespace WelroTor.App
{
    /// <summary>
    /// The program's start: builds the host with every library's services, hands it to
    /// Common.Dependency.Host, starts the logger and opens the main window; then clears a previous
    /// update's leftover and offers a newer version.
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
                .Build();

            Common.Dependency.Host.Init(host);
            Common.Dependency.Host.Dispatcher = Dispatcher;
            Common.Dependency.Host.Resources = Resources;

            Logger.Init(ConstPatterns.LogCopier);

            MainWindow = new MainWindow();
            MainWindow.Show();

            UpdateCleaner.Clear();
            var update = await WelroTor.Lib.Extensions.TryFuncNotNullAsync(UpdateChecker.CheckAsync, "Update check failed");
            if (update != null && !Common.Dependency.Host.GetService<IConfigurationService>().AppConfig.DontShowUpdate)
                new UpdateWindow(update.Version, update.Priority, update.Description).Show();
        }
    }
}
