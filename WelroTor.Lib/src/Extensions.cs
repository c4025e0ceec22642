using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common.Logger;

namespace WelroTor.Lib
{
    /// <summary>
    /// Runs an action or function, logs what it throws and goes on.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Tries the action up to retryTimes times, a short pause apart; each failure is logged.
        /// </summary>
        public static void TryAction(Action action, string message = "", [CallerMemberName] string caller = "", int retryTimes = 1)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex)
                {
                    Logger.Error(LoggerTag.FC_Error, ex, $"{caller}: {message}");
                    if (attempt >= retryTimes)
                        return;
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Returns the function's result, or default when it throws.
        /// </summary>
        public static T TryFunc<T>(Func<T> func, string message, [CallerMemberName] string caller = "")
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                Logger.Error(LoggerTag.FC_Error, ex, $"{caller}: {message}");
                return default;
            }
        }

        /// <summary>
        /// Awaits the function's result; null when it throws.
        /// </summary>
        public static async Task<T> TryFuncNotNullAsync<T>(this Func<Task<T>> func, string message, [CallerMemberName] string caller = null) where T : class
        {
            try
            {
                return await func();
            }
            catch (Exception ex)
            {
                Logger.Error(LoggerTag.FC_Error, ex, $"{caller}: {message}");
                return null;
            }
        }
    }
}
