// STAND-IN: this program stands in for the vendor's update API (ConstLink.ApiUpdateCheck / ConstLink.ApiUpdate).
// It is not the vendor's server; it serves versions from a local folder on localhost for tests and runs.
//   GET /api/update/check/fc4/{a.b.c.d} -> 200 {"Version":{"MajorPart",..},"Description","Priority"} for the newest
//                                           version held when it is newer than {a.b.c.d}, else 204 No Content
//   GET /api/update/get/fc4/{a.b.c.d}   -> 200 with the bytes of that version's file, else 404
// Folder format: one file "<a.b.c.d>.exe" per version; optional sidecar "<a.b.c.d>.txt" whose first line is the
// priority (Major|Minor|CriticalMinor|Unknown; default Major) and whose other lines are the description (default "").
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace UpdateServer
{
    public static class Program
    {
        private const string CheckPrefix = "/api/update/check/fc4/";
        private const string GetPrefix = "/api/update/get/fc4/";
        private static readonly string[] Priorities = { "Major", "Minor", "CriticalMinor", "Unknown" };

        public static int Main(string[] args)
        {
            int port = 5080;
            if (args.Length < 1 || args.Length > 2 || !Directory.Exists(args[0]) ||
                (args.Length == 2 && (!int.TryParse(args[1], out port) || port < 1 || port > 65535)))
            {
                Console.Error.WriteLine("usage: UpdateServer <folder> [port]   (folder must exist; default port 5080)");
                return 2;
            }
            var folder = Path.GetFullPath(args[0]);
            var prefix = $"http://localhost:{port}/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"listening on {prefix}");
            while (true)
            {
                var context = listener.GetContext();
                try { Handle(context, folder); }
                catch (Exception ex) { Console.Error.WriteLine($"{context.Request.RawUrl}: {ex.Message}"); }
                finally { try { context.Response.Close(); } catch (Exception) { } }
            }
        }

        private static void Handle(HttpListenerContext context, string folder)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.Url?.AbsolutePath ?? "";
            response.StatusCode = 404;
            response.ContentLength64 = 0;
            if (request.HttpMethod != "GET") return;
            if (path.StartsWith(CheckPrefix, StringComparison.Ordinal) && ParseVersion(path.Substring(CheckPrefix.Length)) is Version current)
            {
                var newest = Directory.EnumerateFiles(folder, "*.exe")
                    .Select(f => ParseVersion(Path.GetFileNameWithoutExtension(f)))
                    .Where(v => v != null).OrderByDescending(v => v).FirstOrDefault();
                if (newest == null || newest <= current) { response.StatusCode = 204; return; }
                var (priority, description) = ReadSidecar(Path.Combine(folder, $"{newest}.txt"));
                var body = JsonSerializer.SerializeToUtf8Bytes(new
                {
                    Version = new { MajorPart = newest.Major, MinorPart = newest.Minor, BuildPart = newest.Build, PrivatePart = newest.Revision },
                    Description = description,
                    Priority = priority
                });
                Send(response, body, "application/json; charset=utf-8");
            }
            else if (path.StartsWith(GetPrefix, StringComparison.Ordinal) && ParseVersion(path.Substring(GetPrefix.Length)) is Version wanted)
            {
                var file = Path.Combine(folder, $"{wanted}.exe");
                if (File.Exists(file)) Send(response, File.ReadAllBytes(file), "application/octet-stream");
            }
        }

        // "a.b.c.d": exactly four parts of ASCII digits fitting an int, written without leading zeros
        // (so a version maps to exactly one file name); anything else is not a version.
        private static Version ParseVersion(string text)
        {
            var parts = text.Split('.');
            if (parts.Length != 4 || parts.Any(p => p.Length == 0 || !p.All(char.IsAsciiDigit))) return null;
            var numbers = new int[4];
            for (var i = 0; i < 4; i++)
                if (!int.TryParse(parts[i], out numbers[i])) return null;
            var version = new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
            return version.ToString() == text ? version : null;
        }

        private static (string Priority, string Description) ReadSidecar(string file)
        {
            if (!File.Exists(file)) return ("Major", "");
            var lines = File.ReadAllLines(file, Encoding.UTF8);
            var first = lines.Length > 0 ? lines[0].Trim() : "";
            var priority = Priorities.FirstOrDefault(p => p == first);
            if (priority == null)
            {
                Console.Error.WriteLine($"{file}: first line '{first}' is not one of {string.Join("|", Priorities)}; using Major");
                priority = "Major";
            }
            return (priority, string.Join("\n", lines.Skip(1)).Trim());
        }

        private static void Send(HttpListenerResponse response, byte[] body, string contentType)
        {
            response.StatusCode = 200;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
