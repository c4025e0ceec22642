using System.Collections.Concurrent;
using Common.Dependency.Orders;
using Common.Dependency.Registry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace WelroTor.Tests
{
    /// <summary>
    /// The one host of the test run (Common.Dependency.Host keeps the first host it is given), with
    /// test doubles of the services the tested code resolves. Call Init before using Host.
    /// </summary>
    internal static class TestHost
    {
        public static readonly TestRegistry Registry = new TestRegistry();
        public static readonly TestOrderGrid OpenOrders = new TestOrderGrid();
        public static readonly TestOrderGrid HistoryOrders = new TestOrderGrid();

        static TestHost()
        {
            global::Common.Dependency.Host.Init(new HostBuilder().ConfigureServices(services =>
            {
                services.AddSingleton<IRegistryService>(Registry);
                services.AddSingleton<IOpenOrdersViewModel>(OpenOrders);
                services.AddSingleton<IHistoryOrdersViewModel>(HistoryOrders);
            }).Build());
        }

        public static void Init()
        {
        }
    }

    /// <summary>
    /// Registration values held in memory instead of the Windows registry.
    /// </summary>
    internal sealed class TestRegistry : IRegistryService
    {
        public string Key { get; set; } = "master-key";
        public string SerialKey { get; set; } = "serial-key";
        public string Name { get; set; }
        public string Email { get; set; }
        public string Date { get; set; }
        public void KeyToDefault() => Key = null;
    }

    /// <summary>
    /// An order grid that keeps each terminal's orders it is given.
    /// </summary>
    internal sealed class TestOrderGrid : IOpenOrdersViewModel, IHistoryOrdersViewModel
    {
        public readonly BlockingCollection<ITerminalOrders> Saved = new BlockingCollection<ITerminalOrders>();
        public void SaveOrders(ITerminalOrders orders) => Saved.Add(orders);
    }
}
