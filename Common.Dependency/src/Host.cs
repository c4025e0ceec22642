/*
 * Static access point for the app's WPF dispatcher, resource dictionary and generic host, whose
 * service provider backs GetService.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Common.Dependency
{
    public static class Host
    {
        public static Dispatcher Dispatcher { get; set; }

        public static ResourceDictionary Resources { get; set; }

        public static IHost Instance { get; private set; }

        public static IServiceProvider Services => Instance.Services;

        /// <summary>
        /// Only the first non-null host is stored; later calls leave Instance as it is and return
        /// it. Init must run before Services or GetService, which fail while Instance is null.
        /// </summary>
        public static IHost Init(IHost host)
        {
            return Instance ??= host;
        }

        /// <summary>
        /// GetRequiredService throws InvalidOperationException when T is not registered, rather
        /// than returning null.
        /// </summary>
        public static T GetService<T>()
        {
            return Services.GetRequiredService<T>();
        }
    }
}
