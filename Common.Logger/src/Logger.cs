/*
 * Routes tagged messages through one lazily created Logger instance. That instance drops any level
 * missing from a shared flag mask and passes the rest to Write, optionally with a key. Init builds
 * the instance and makes the logs folder. It also replaces the global Serilog Log.Logger with a
 * file logger built from a pattern. If nothing has called Init, the first logging call runs it
 * with LogCopier. WithCustomLevels may replace the default mask once. LogByKey caches one Serilog
 * logger per key, each writing under its own folder below the CtLogs path.
 */
using Common.Constants;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.Async;
using Serilog.Sinks.File;
using System;
using System.Collections.Generic;
using System.IO;

namespace Common.Logger
{
    public partial class Logger
    {
        /// <summary>
        /// Set once the instance exists; the Instance getter reads it so that a logging call made
        /// before Init falls back to Init(ConstPatterns.LogCopier).
        /// </summary>
        private static bool _isInstanceInit;
        private static Logger _instance;
        private static Logger Instance
        {
            get
            {
                if (!_isInstanceInit)
                {
                    Init(ConstPatterns.LogCopier);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Per-key loggers, read and filled under a lock on this dictionary, so concurrent first
        /// calls for one key build a single logger.
        /// </summary>
        private static readonly Dictionary<string, ILogger> _loggers = new Dictionary<string, ILogger>();

        private static bool _isLevelsInit;
        /// <summary>
        /// The mask that both Add overloads check; the constructor sets the default.
        /// </summary>
        private static LoggerLevel _levels;

        private Logger()
        {
            var path = Const.GetPath[ConstPath.Logs];

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // LoggerLevel.None - тег, за который обязательно будет отражаться сообщение.
            _levels =
                LoggerLevel.Info |
                LoggerLevel.Warning |
                LoggerLevel.Error |
                LoggerLevel.Fatal |
                LoggerLevel.Exception;
        }

        /// <summary>
        /// A second call keeps the existing instance and logs a warning, but it still replaces
        /// Log.Logger, so the last call decides the global file.
        /// </summary>
        public static Logger Init(ConstPatterns patternType)
        {
            if (_isInstanceInit)
            {
                Warning(LoggerTag.Logger, "Double Logger.Init");
            }
            else
            {
                _instance = new Logger();
                _isInstanceInit = true;
            }

            Log.Logger = GetLogger(Const.GetPattern[patternType]);

            return _instance;
        }

        /// <summary>
        /// Установить уровни добавляемых сообщений
        /// </summary>
        /// <param name="levels">Устанавливаемые уровни</param>
        public Logger WithCustomLevels(LoggerLevel levels)
        {
            if (_isLevelsInit)
            {
                Warning(LoggerTag.Logger, $"Double WithCustomLevels({levels})");
                return this;
            }

            // None is always added. Example: WithCustomLevels(LoggerLevel.Error) gives 8 | 1 = 9,
            // so Info calls are then dropped. Error calls with an exception write only their text,
            // because the Exception bit 32 is not set.
            _levels = levels | LoggerLevel.None;
            _isLevelsInit = true;

            return this;
        }

        private static ILogger LogByKey(string key)
        {
            var path = Path.Combine(Const.GetPath[ConstPath.CtLogs], key);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            ILogger logger;

            lock (_loggers)
            {
                if (!_loggers.TryGetValue(key, out logger))
                {
                    // The file pattern is a bare ".log" inside the key's folder, so each key's
                    // files stay apart; the logger is built once per key and then reused.
                    logger = GetLogger(Path.Combine(path, ".log"));
                    _loggers[key] = logger;
                }
            }

            return logger;
        }

        /// <summary>
        /// Excludes events that carry an exception from a source context containing
        /// Websocket.Client.WebsocketClient, and drops anything below Information. Writes go
        /// through an async wrapper with a 10000-event buffer to a daily-rolling file. Each file is
        /// capped at 1024*1024*1024 = 1,073,741,824 bytes, and 31 files are kept.
        /// </summary>
        private static ILogger GetLogger(string pattern)
        {
            // WriteTo.File by default is synchronous. Thus, the during write Sink locks a Logger
            // Using .Async allows to avoid that
            // Default bufferSize is 10000
            var logger = new LoggerConfiguration()
                .Filter.ByExcluding(logEvent => logEvent.Exception != null && logEvent.Properties.TryGetValue("SourceContext", out var value) && value.ToString().Contains("Websocket.Client.WebsocketClient")) //WebsocketClient issue #167
                .MinimumLevel.Information()
                .Enrich.FromLogContext() //https://github.com/serilog/serilog/wiki/Enrichment#logcontext
                .WriteTo.Async(x => x
                    .File(pattern, rollingInterval: RollingInterval.Day, outputTemplate: Const.GetPattern[ConstPatterns.LogTemplate], fileSizeLimitBytes: 1024 * 1024 * 1024, retainedFileCountLimit: 31),
                    10000)
                .CreateLogger();

            // The first entry is a carriage-return marker with the local time and offset, so the
            // start of each new logger is visible in its file.
            logger.Information($"\r..{DateTime.Now:HH:mm:ss.fff zzz}");

            return logger;
        }

        /// <summary>
        /// Each message is written separately; an empty array writes nothing. Example:
        /// Info(LoggerTag.Exit, "a", "b") writes "[Exit] a" and then "[Exit] b".
        /// </summary>
        private void Add(LoggerTag tag, IEnumerable<string> messages, LoggerLevel level, string key=null)
        {
            if (!_levels.HasFlag(level))
            {
                return;
            }

            foreach (var message in messages)
            {
                Write($"[{tag}] {message}", level, key);
            }
        }
        /// <summary>
        /// The level bit is checked first; if the mask lacks Exception, the exception is dropped
        /// and only the tagged text is written.
        /// </summary>
        private void Add(LoggerTag tag, Exception ex, string text, LoggerLevel level, string key = null)
        {
            if (!_levels.HasFlag(level))
            {
                return;
            }

            if (!_levels.HasFlag(LoggerLevel.Exception))
            {
                Write($"[{tag}] {text}", level, key);
                return;
            }

            Write(ex, $"[{tag}] {text}", level, key);
        }

        /// <summary>
        /// Every entry point goes through Instance, so the first one triggers default
        /// initialization; keyed overloads pass the key on to Write, and the others pass null.
        /// </summary>
        public static void Info(LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Info);
        public static void Info(string key, LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Info, key);

        public static void Warning(LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Warning);
        public static void Warning(LoggerTag tag, Exception ex, string message) => Instance.Add(tag, ex, message, LoggerLevel.Warning);
        public static void Warning(string key, LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Warning, key);
        public static void Warning(string key, LoggerTag tag, Exception ex, string message) => Instance.Add(tag, ex, message, LoggerLevel.Warning, key);

        public static void Error(LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Error);
        public static void Error(LoggerTag tag, Exception ex, string message) => Instance.Add(tag, ex, message, LoggerLevel.Error);
        public static void Error(string key, LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Error, key);
        public static void Error(string key, LoggerTag tag, Exception ex, string message) => Instance.Add(tag, ex, message, LoggerLevel.Error, key);

        public static void Fatal(LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Fatal);
        public static void Fatal(LoggerTag tag, Exception ex, string message) => Instance.Add(tag, ex, message, LoggerLevel.Fatal);
        public static void Fatal(string key, LoggerTag tag, params string[] messages) => Instance.Add(tag, messages, LoggerLevel.Fatal, key);
        public static void Fatal(string key, LoggerTag tag, Exception ex, string message) => Instance.Add(tag, ex, message, LoggerLevel.Fatal, key);

    }
}
