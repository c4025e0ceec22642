using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using Common.Constants;
using Common.Dependency.Orders;
using CTrader.Lib.v2;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace WelroTor.Tests
{
    /// <summary>
    /// The run's one host (Common.Dependency.Host keeps the first it is given): the libraries'
    /// services plus test doubles for the view models the code resolves. Before any test, logs and
    /// APPDATA (the task folders) are pointed at one temp folder for the whole run.
    /// </summary>
    internal static class TestHost
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "wt-tests-" + Guid.NewGuid().ToString("N"));

        private static readonly Lazy<IHost> Host = new Lazy<IHost>(() => global::Common.Dependency.Host.Init(new HostBuilder()
            .ConfigureServices(CtHostExtensions.ConfigureServices)
            .ConfigureServices(s => s.AddSingleton<IOpenOrdersViewModel>(OpenOrders).AddSingleton<IHistoryOrdersViewModel>(HistoryOrders))
            .Build()));

        public static OrdersDouble OpenOrders { get; } = new OrdersDouble();

        public static OrdersDouble HistoryOrders { get; } = new OrdersDouble();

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
    /// Keeps the rows the code saves to an orders grid.
    /// </summary>
    internal sealed class OrdersDouble : IOpenOrdersViewModel, IHistoryOrdersViewModel
    {
        public ConcurrentQueue<IOrder> Orders { get; } = new ConcurrentQueue<IOrder>();

        public void SaveOrders(ITerminalOrders orders)
        {
            foreach (var order in orders)
                if (order != null)
                    Orders.Enqueue(order);
        }
    }
}
