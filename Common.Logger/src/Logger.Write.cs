/*
 * Maps the logger's own levels to Serilog levels and writes each message, with an optional
 * exception, to the chosen Serilog logger.
 */
using Serilog;
using Serilog.Events;
using System;

namespace Common.Logger
{
    public partial class Logger
    {
        /// <summary>
        /// Messages without an exception go through the full overload with a null exception.
        /// </summary>
        private static void Write(string text, LoggerLevel level, string key) => Write(null, text, level, key);

        /// <summary>
        /// A keyed message goes to the key's own logger, any other to Log.Logger.
        /// </summary>
        private static void Write(Exception ex, string text, LoggerLevel level, string key)
        {
            var logger = key != null ? LogByKey(key) : Log.Logger;
            // Warning, Error and Fatal map one to one; every other level is written as
            // Information.
            var eventLevel = level switch
            {
                LoggerLevel.Warning => LogEventLevel.Warning,
                LoggerLevel.Error => LogEventLevel.Error,
                LoggerLevel.Fatal => LogEventLevel.Fatal,
                _ => LogEventLevel.Information
            };
            logger.Write(eventLevel, ex, text);
        }
    }
}
