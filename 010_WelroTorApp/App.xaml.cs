using System.Windows;
using Common.Constants;
using Common.Logger;
using CTrader.Lib.v2;
using WelroTor.Lib;

namespace WelroTor.App
{
    /// <summary>
    /// The program's start: builds the host with every library's services, hands it to
    /// Common.Dependency.Host, starts the logger and opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder(e.Args)
                .ConfigureServices(WtHostExtensions.ConfigureServices)
                .ConfigureServices(CtHostExtensions.ConfigureServices)
                .Build();

            Common.Dependency.Host.Init(host);
            Common.Dependency.Host.Dispatcher = Dispatcher;
            Common.Dependency.Host.Resources = Resources;

            Logger.Init(ConstPatterns.LogCopier);

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
