/*
 * Registers the cTrader services in the dependency container; each resolution of IApiService
 * builds a new ApiService whose two factories create live and demo OpenClient connections with the
 * same heartbeat interval and transport choice, while ITradingService maps to TradingService.
 */
using System;
using Microsoft.Extensions.Hosting;
using CTrader.Lib.v2.Trading.Services;
using Microsoft.Extensions.DependencyInjection;

namespace CTrader.Lib.v2
{
    public static class CtHostExtensions
    {
        public static void ConfigureServices(HostBuilderContext host, IServiceCollection services)
        {
            services.AddTransient<IApiService>(s =>
            {
                var heartbeatInterval = TimeSpan.FromSeconds(10);

                var windowsVersion = Environment.OSVersion.Version;
                // WebSocket is requested only when the reported OS version is at least 6.2; for
                // example, 6.1 passes false to both clients.
                var useWebSocket = windowsVersion >= new Version(6, 2);

                return new ApiService(
                    () => new CTrader.Api.v2.OpenClient("live.ctraderapi.com", 5035, heartbeatInterval, 50, useWebSocket),
                    () => new CTrader.Api.v2.OpenClient("demo.ctraderapi.com", 5035, heartbeatInterval, 50, useWebSocket),
                    timeoutInSeconds: 45
                );
            });

            services.AddTransient<ITradingService, TradingService>();
        }
    }
}
