using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WelroTor.Lib
{
    /// <summary>
    /// File, folder and hash helpers shared by the libraries.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// A short hex hash of the text, the same whatever its letter case. It names a terminal's
        /// task folder, so every side that computes it for one terminal gets one folder.
        /// </summary>
        public static string SpecialHash(this string s)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(s.ToLowerInvariant()));
            return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
        }

        public static void CreateDirIfNotExist(string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        public static void CreateDirByFilePath(string filePath) => CreateDirIfNotExist(Path.GetDirectoryName(filePath));

        public static bool IsDirectoryExistByFilePath(string filePath) => Directory.Exists(Path.GetDirectoryName(filePath));

        /// <summary>
        /// True when every file exists and all have the same content hash.
        /// </summary>
        public static bool AllFilesEqualByHash(params string[] files)
        {
            if (files.Any(f => !File.Exists(f)))
                return false;
            return files.Select(f => Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(f)))).Distinct().Count() == 1;
        }
    }
}
