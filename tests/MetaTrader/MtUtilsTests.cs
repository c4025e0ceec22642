/*
 * Tests MtUtils helpers against temporary terminal folders. They cover finding a terminal's
 * roaming data folder through origin.txt, choosing the MQL4 or MQL5 folder, and picking the last
 * profile from whichever lastprofile.ini is newer. They also cover naming new chart files and
 * parsing problem-type lists and custom timers from settings text.
 */
using System;
using System.IO;
using Common.Primitives.Enums;
using MetaTrader.Lib;
using Xunit;

namespace WelroTor.Tests.MetaTrader
{
    public class MtUtilsTests
    {
        [Fact]
        public void DataFolderIsFoundThroughOriginTxtAndTheNewestLastProfileWins()
        {
            var (mtPath, dataFolder) = MtFixture.Terminal(mt5: false, roaming: true);
            // Roaming returns the folder whose origin.txt names the install path. Root_Terminal
            // returns the install folder itself.
            Assert.Equal(dataFolder, MtUtils.GetPathOfTerminalDataFolderByType(mtPath, TerminalDataFolderType.Roaming));
            Assert.Equal(mtPath, MtUtils.GetPathOfTerminalDataFolderByType(mtPath, TerminalDataFolderType.Root_Terminal));
            // origin.txt must name the path exactly, and a folder without MQL4/MQL5 does not count.
            Assert.Equal(string.Empty, MtUtils.GetTerminalPathInRoamingFolder(mtPath.ToUpperInvariant()));
            var (otherPath, otherData) = MtFixture.Terminal(mt5: true, roaming: true);
            Directory.Delete(Path.Combine(otherData, "MQL5"));
            // The other terminal's origin.txt matches, but its data folder no longer has an MQL5
            // folder, so no path is returned.
            Assert.Equal(string.Empty, MtUtils.GetTerminalPathInRoamingFolder(otherPath));

            // With only MQL4 present, that folder is returned. Once MQL5 also exists, MQL5 wins.
            Assert.Equal(Path.Combine(dataFolder, "MQL4"), MtUtils.GetMQLFolderPath(dataFolder));
            Directory.CreateDirectory(Path.Combine(dataFolder, "MQL5"));
            Assert.Equal(Path.Combine(dataFolder, "MQL5"), MtUtils.GetMQLFolderPath(dataFolder));

            // MT4: of the install and roaming profile markers the newer names the profile.
            var installMarker = MtFixture.Write(Path.Combine(mtPath, "profiles", "lastprofile.ini"), "Old");
            var roamingMarker = MtFixture.Write(Path.Combine(dataFolder, "profiles", "lastprofile.ini"), "Trade");
            // The install marker is made an hour older, so the roaming marker's "Trade" wins. That
            // profile folder then exists on disk.
            File.SetLastWriteTimeUtc(installMarker, DateTime.UtcNow.AddHours(-1));
            Assert.Equal(Path.Combine(dataFolder, "profiles", "Trade"), MtUtils.GetLastProfilePath(mtPath, TradingPlatform.Mt4Terminal));
            Assert.True(Directory.Exists(Path.Combine(dataFolder, "profiles", "Trade")));
            // Now the roaming marker is two hours old, older than the install marker, so the
            // install folder's "Old" profile is chosen.
            File.SetLastWriteTimeUtc(roamingMarker, DateTime.UtcNow.AddHours(-2));
            Assert.Equal(Path.Combine(mtPath, "profiles", "Old"), MtUtils.GetLastProfilePath(mtPath, TradingPlatform.Mt4Terminal));

            // A missing folder gives chart01.chr. A folder holding chart07.chr gives chart08.chr,
            // one above the number present.
            Assert.Equal("chart01.chr", MtUtils.GetNameForNewChart(Path.Combine(mtPath, "none")));
            MtFixture.Write(Path.Combine(mtPath, "profiles", "Old", "chart07.chr"), "");
            Assert.Equal("chart08.chr", MtUtils.GetNameForNewChart(Path.Combine(mtPath, "profiles", "Old")));
        }

        [Fact]
        public void ProblemTypeListsAndCustomTimersAreParsedFromTheSettings()
        {
            // Entries are trimmed and kept in order. The unknown name and the empty entries are
            // skipped, and null gives an empty list.
            Assert.Equal(new[] { ProblemManagerType.ChartEa, ProblemManagerType.Settings },
                MtUtils.ParseProblemTypes("ChartEa; Unknown;Settings;;"));
            Assert.Empty(MtUtils.ParseProblemTypes(null));

            // Only Name:integer pairs with a known name and a non-zero value are kept.
            // MultipleEa:0, Settings:2.5, TerminalPath with no colon, and the unknown Nope are all
            // dropped; the spaces around 7 are trimmed. TryGetCustomTimer returns null for a type
            // with no entry.
            var timers = MtUtils.ParseProblemTypesCustomTimer("EaVersion:30;MultipleEa:0;Settings:2.5;TerminalPath;Nope:5;CopyingOrders: 7 ;");
            Assert.Equal(new (ProblemManagerType, int?)[] { (ProblemManagerType.EaVersion, 30), (ProblemManagerType.CopyingOrders, 7) }, timers);
            Assert.Equal(30, MtUtils.TryGetCustomTimer(ProblemManagerType.EaVersion, timers));
            Assert.Null(MtUtils.TryGetCustomTimer(ProblemManagerType.ChartEa, timers));
        }
    }
}
