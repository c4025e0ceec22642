/*
 * Tests the update checker against a local stub server, the version comparison helpers and the
 * removal of a leftover updater copy. The first test fills a temp folder with versioned files and
 * starts the stub over that folder on a free port. It then points the shared link table at the
 * stub and checks what CheckAsync reports. Const's link and file tables are shared static state,
 * and these tests overwrite entries in them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Common.Constants;
using Common.Primitives.Enums;
using Updater.Lib;
using Xunit;

namespace WelroTor.Tests.Updater
{
    public class UpdaterTests
    {
        [Fact]
        public async Task CheckFindsANewerVersionOnTheServer()
        {
            // UpdateChecker sends the entry assembly's version (the test host here).
            var current = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            var newer = $"{current.FileMajorPart}.{current.FileMinorPart}.{current.FileBuildPart}.{current.FilePrivatePart + 1}";
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, $"{newer}.exe"), "new");
            // Notes for the exe of the same version; the asserts below expect the first line as
            // the priority and the second as the description.
            File.WriteAllText(Path.Combine(folder, $"{newer}.txt"), "CriticalMinor\nFixes");
            File.WriteAllText(Path.Combine(folder, $"{current.FileMajorPart}.{current.FileMinorPart}.{current.FileBuildPart}.{current.FilePrivatePart}.exe"), "same");
            // Binding port 0 lets the OS choose a free port; the listener is stopped at once so
            // the stub can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Walks up from the test output folder until one holds stubs/UpdateServer, then takes
            // the most recently written UpdateServer.dll under its bin.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "UpdateServer"))) dir = dir.Parent;
            var dll = Directory.GetFiles(Path.Combine(dir.FullName, "stubs", "UpdateServer", "bin"), "UpdateServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" \"{folder}\" {port}") { RedirectStandardOutput = true });
            try
            {
                // Waits for the stub's first output line, so no request is sent before it is
                // listening.
                Assert.StartsWith("listening", server.StandardOutput.ReadLine());
                // Both links now point at the stub and stay that way for the rest of the run.
                Const.GetLink[ConstLink.ApiUpdateCheck] = $"http://localhost:{port}/api/update/check/fc4";
                Const.GetLink[ConstLink.ApiUpdate] = $"http://localhost:{port}/api/update";

                var info = await UpdateChecker.CheckAsync();
                Assert.Equal(newer, info.Version.ToString());
                Assert.Equal(UpdatePriority.CriticalMinor, info.Priority);
                Assert.Equal("Fixes", info.Description);

                // Only the same-version exe is left, so no update is reported.
                File.Delete(Path.Combine(folder, $"{newer}.exe"));
                Assert.Null(await UpdateChecker.CheckAsync());
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
                Directory.Delete(folder, true);
            }
            // With the stub stopped, the check yields null instead of throwing.
            Assert.Null(await UpdateChecker.CheckAsync());
        }

        [Fact]
        public void VersionsCompareByTheirFirstDifferingPart()
        {
            // The test assembly's own version (major >= 1) is the current one.
            var current = FileVersionInfo.GetVersionInfo(typeof(UpdaterTests).Assembly.Location);
            string Shift(int major, int minor, int build, int priv) =>
                $"{current.FileMajorPart + major}.{current.FileMinorPart + minor}.{current.FileBuildPart + build}.{current.FilePrivatePart + priv}";

            Assert.True(Shift(0, 0, 0, 1).ToFileVersion().IsNewer(current));
            Assert.False(Shift(0, 0, 0, 1).ToFileVersion().IsOlder(current));
            // The major part is lower, so this version is older even though the other three parts
            // are higher.
            Assert.True(Shift(-1, 1, 1, 1).ToFileVersion().IsOlder(current));
            Assert.False(Shift(-1, 1, 1, 1).ToFileVersion().IsNewer(current));
            var same = Shift(0, 0, 0, 0).ToFileVersion();
            Assert.True(same.IsSameVersion(current));
            Assert.False(same.IsNewer(current) || same.IsOlder(current));
            Assert.False(Shift(0, 0, 0, 1).ToFileVersion().IsSameVersion(current));

            Assert.Equal("1.20.3.4", "1.20.3.4".ToFileVersion().ToString());
            // A missing part, a non-numeric part and a part beyond int range each give null.
            foreach (var text in new[] { "1.2.3", "1.2.3.x", "1.2.3.99999999999" })
                Assert.Null(text.ToFileVersion());
        }

        [Fact]
        public void ClearRemovesTheUpdaterCopyLeftByAnUpdate()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            // Path.Combine(Const.AppPath, <absolute path>) gives the absolute path.
            var copy = Const.GetFile[ConstFile.Updater_TMP_EXE] = Path.Combine(folder, "Updater.App.tmp.exe");
            File.WriteAllText(copy, "old updater");

            UpdateCleaner.Clear();
            Assert.False(File.Exists(copy));
            // A second call, with the file already gone, must not throw.
            UpdateCleaner.Clear();
            Directory.Delete(folder, true);
        }
    }
}
