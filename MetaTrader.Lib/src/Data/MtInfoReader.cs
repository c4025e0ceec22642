/*
 * Fills terminal and account details on IExpertData. Update first sets InstallDate from the
 * creation time of the first terminal*.exe in MtPath, then ParseFile reads the file that
 * GetPathToInfo locates and splits it into "Key:Value" entries, each copied onto a matching
 * property. When the file cannot be located or an IOException occurs while reading it, the result
 * is an empty array and the account fields stay as they were; any other exception is logged, not
 * rethrown.
 */
namespace MetaTrader.Lib.Data;

using System;
using System.IO;
using System.Linq;
using System.Text;

using Common.Constants;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Logger;
using Common.Primitives.Enums;

public class MtInfoReader : IMtInfoReader
{
    public void Update(IExpertData data)
    {
        try
        {
            try
            {
                // No matching exe throws on purpose so the inner catch runs; a missing MtPath
                // folder ends up there too.
                data.InstallDate = new FileInfo(Directory.GetFiles(data.MtPath, "terminal*.exe").FirstOrDefault() ?? throw new InvalidOperationException()).CreationTime;
            }
            catch
            {
                // The default DateTime marks an unknown install date.
                data.InstallDate = default;
            }

            var dataFromFile = ParseFile(data);
            if (dataFromFile.Length < 1)
                return;

            foreach (var line in dataFromFile)
            {
                // Only the first two pieces are used, so a value containing ':' is cut at that
                // colon. A known key with no colon throws IndexOutOfRangeException, which is
                // logged, and fields set earlier in the loop are kept.
                var param = line.Split(':');

                // Keys not listed here are ignored.
                switch (param[0].Trim())
                {
                    case "Name":
                        data.AccountName = param[1].Trim();
                        break;
                    case "Broker":
                        data.AccountBroker = param[1].Trim();
                        break;
                    case "Number":
                        data.AccountNumber = param[1].Trim();
                        break;
                    case "AcTime":
                        // time in secs
                        data.LastSessionActiveTerminal = TimeSpan.FromSeconds(Convert.ToInt64(param[1]));
                        break;
                    case "Signal":
                        data.CountDeal = Convert.ToInt32(param[1]);
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error(LoggerTag.MT_Error, ex, "Failed to load new terminal data");
        }
    }

    private static string[] ParseFile(IExpertData data)
    {
        var fullNamePath = GetPathToInfo(data);
        if (string.IsNullOrEmpty(fullNamePath) || !File.Exists(fullNamePath))
            return Array.Empty<string>();

        try
        {
            string configFile;
            // Read as UTF-16, though a byte order mark in the file overrides that encoding.
            using (var reader = new StreamReader(fullNamePath, Encoding.Unicode, true))
            {
                // Removes NUL characters only at the start and end of the text.
                configFile = reader.ReadToEnd().Trim('\0');
            }

            // Both CRLF and commas separate entries, so "Name:A,Broker:B" gives two; empty pieces
            // are dropped.
            return configFile.Split(new[] { "\r\n", "," }, StringSplitOptions.RemoveEmptyEntries);
        }
        catch (IOException)
        {
            return Array.Empty<string>();
        }
    }

    private static string GetPathToInfo(IExpertData data)
    {
        if (string.IsNullOrWhiteSpace(data.MtPath))
            return string.Empty;

        var dataFolderPath = MtUtils.GetPathOfTerminalDataFolderByType(data.MtPath, TerminalDataFolderType.Roaming);
        if (string.IsNullOrWhiteSpace(dataFolderPath))
            return string.Empty;

        var existsMQL4 = Directory.Exists(Path.Combine(dataFolderPath, "MQL4"));
        var existsMQL5 = Directory.Exists(Path.Combine(dataFolderPath, "MQL5"));

        if (!existsMQL4 && !existsMQL5)
            return string.Empty;

        // MQL4 wins when both folders exist.
        int mqlNum = existsMQL4 ? 4 : 5;

        return Path.Combine(
            Const.GetPath[ConstPath.MetaQuote],
            "Terminal",
            dataFolderPath,
            $"MQL{mqlNum}",
            "Files",
            Const.GetFile[ConstFile.AccountInfo_CSV]);
    }
}
