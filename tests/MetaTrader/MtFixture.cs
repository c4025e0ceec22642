using System;
using System.IO;
using System.Text;
using Common.Constants;

namespace WelroTor.Tests.MetaTrader
{
    /// <summary>
    /// Terminal folders in temp folders: the roaming MetaQuotes folder of the test run stands in
    /// for %APPDATA%\MetaQuotes, and each terminal gets an install folder of its own.
    /// </summary>
    internal static class MtFixture
    {
        public static readonly string Temp = Directory.CreateTempSubdirectory("wt-mt-").FullName;

        static MtFixture()
        {
            Const.GetPath[ConstPath.MetaQuote] = Path.Combine(Temp, "MetaQuotes");
            Const.GetPath[ConstPath.Files] = Path.Combine(Temp, "AppFiles");
        }

        /// <summary>
        /// An install folder with its exe; its data folder is a roaming one named by origin.txt
        /// (UTF-16, as the terminal writes it) or the install folder itself (portable).
        /// </summary>
        public static (string MtPath, string DataFolder) Terminal(bool mt5, bool roaming)
        {
            var id = Guid.NewGuid().ToString("N");
            var mtPath = Path.Combine(Temp, "Program Files", "Broker Terminal " + id);
            Write(Path.Combine(mtPath, mt5 ? "terminal64.exe" : "terminal.exe"), "MZ");
            var dataFolder = roaming ? Path.Combine(Temp, "MetaQuotes", "Terminal", id.ToUpperInvariant()) : mtPath;
            if (roaming) Write(Path.Combine(dataFolder, "origin.txt"), mtPath, Encoding.Unicode);
            Directory.CreateDirectory(Path.Combine(dataFolder, mt5 ? "MQL5" : "MQL4"));
            return (mtPath, dataFolder);
        }

        public static string Write(string path, string text, Encoding encoding = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, encoding ?? new UTF8Encoding(false));
            return path;
        }
    }
}
