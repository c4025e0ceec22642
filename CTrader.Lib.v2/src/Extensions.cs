/*
 * Independent helpers with no shared state: rewriting one expert's access and refresh tokens in
 * the schema XML file, building a terminal's task folder path under APPDATA, zero checks on value
 * types, tolerance-based lot comparison and a dictionary lookup that does not throw on a missing
 * key.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.CompilerServices;
using WelroTor.Lib;
using Common.Constants;
using Common.Dependency.Configs;
using System.Collections.Concurrent;

namespace CTrader.Lib.v2
{
    public static class Extensions
    {
        /// <summary>
        /// Returns false when the resolved file is missing, no ExpertData entry matches the Guid,
        /// or either token element is absent, and true only after both values are written and the
        /// file is saved.
        /// </summary>
        public static bool UpdateCTraderTokens(this ISchemaConfig schemaConfig, Guid guid, string accessToken, string refreshToken, string filePath = null)
        {
            filePath = schemaConfig.PathValidate(filePath);
            if (!File.Exists(filePath))
            { return false; }

            return WelroTor.Lib.Extensions.TryFunc(() =>
            {
                XElement document;
                // The read stream is closed before Save reopens the same path for writing.
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    document = XElement.Load(fileStream);
                }

                var expertData = document.Element("ExpertDataCollection")?
                    .Elements("ExpertData")
                    .FirstOrDefault(e => e.Element("Guid")?.Value == guid.ToString());
                if (expertData == null)
                { return false; }

                var ctAccessToken = expertData.Element("CtAccessToken");
                var ctRefreshToken = expertData.Element("CtRefreshToken");
                if (ctAccessToken == null || ctRefreshToken == null)
                { return false; }

                ctAccessToken.Value = accessToken;
                ctRefreshToken.Value = refreshToken;
                document.Save(filePath);

                return true;
            }, "Refresh tokens error");
        }

        public static string GetTasksFolder(this string terminalHash)
        {
            var appData = Environment.GetEnvironmentVariable("APPDATA");
            return Path.Combine(appData, "WelroTor", terminalHash);
        }

        public static bool IsZero<T>(this T value)
            where T : struct
        {
            // The comparison with int 0 is bound at runtime, so a struct type with no equality
            // against int throws at runtime instead of failing to compile.
            return (dynamic)value == 0;
        }

        public static T GetIfNotZero<T>(this T @this, T value)
            where T : struct
        {
            // Keeps the receiver when value is zero: 5.GetIfNotZero(0) returns 5, while
            // 5.GetIfNotZero(3) returns 3.
            return value.IsZero() ? @this : value;
        }

        /// <summary>
        /// A gap exactly equal to LOT_SIZE_TOLERANCE still counts as equal.
        /// </summary>
        public static bool IsNotEqualsLotSize(this double lotOne, double lotTwo)
        { return Math.Abs(lotOne - lotTwo) > Const.LOT_SIZE_TOLERANCE; }

        public static bool IsEqualsLotSize(this double lotOne, double lotTwo)
        { return !lotOne.IsNotEqualsLotSize(lotTwo); }

        public static TValue GetValueOrDefault<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dict, TKey key)
        {
            if (!dict.TryGetValue(key, out var value))
            { return default; }

            return value;
        }
    }
}
