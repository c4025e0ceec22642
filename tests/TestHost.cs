using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using Common.Constants;
using Common.Dependency.Orders;
using Common.Dependency.Registry;
using CTrader.Lib.v2;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace WelroTor.Tests
{
    /// <summary>
    /// The run's one host (Common.Dependency.Host keeps the first it is given): the libraries'
    /// services plus test doubles for what the code resolves. Before any test, logs and APPDATA
    /// (the task folders) are pointed at one temp folder for the whole run.
    /// </summary>
    internal static class TestHost
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "wt-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly TestRegistry Registry = new TestRegistry();
        public static readonly TestOrderGrid OpenOrders = new TestOrderGrid();
        public static readonly TestOrderGrid HistoryOrders = new TestOrderGrid();

        private static readonly Lazy<IHost> Host = new Lazy<IHost>(() => global::Common.Dependency.Host.Init(new HostBuilder()
            .ConfigureServices(CtHostExtensions.ConfigureServices)
            .ConfigureServices(s => s.AddSingleton<IRegistryService>(Registry)
                .AddSingleton<IOpenOrdersViewModel>(OpenOrders).AddSingleton<IHistoryOrdersViewModel>(HistoryOrders))
            .Build()));

        public static void Init() => _ = Host.Value;

        [ModuleInitializer]
        internal static void UseTempFolders()
        {
            Const.GetPath[ConstPath.Logs] = Path.Combine(Root, "Logs");
            Const.GetPath[ConstPath.CtLogs] = Path.Combine(Root, "CtLogs");
            Const.GetPattern[ConstPatterns.LogCopier] = Path.Combine(Root, "Logs", "copier-.log");
            Environment.SetEnvironmentVariable("APPDATA", Path.Combine(Root, "AppData"));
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
    /// An order grid that keeps each batch it is given, and its rows as they were then.
    /// </summary>
    internal sealed class TestOrderGrid : IOpenOrdersViewModel, IHistoryOrdersViewModel
    {
        public ConcurrentQueue<ITerminalOrders> Saved { get; } = new ConcurrentQueue<ITerminalOrders>();
        public ConcurrentQueue<IOrder> Orders { get; } = new ConcurrentQueue<IOrder>();

        public void SaveOrders(ITerminalOrders orders)
        {
            Saved.Enqueue(orders);
            foreach (var order in orders)
                if (order != null)
                    Orders.Enqueue(order);
        }
    }
}
