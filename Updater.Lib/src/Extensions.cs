/*
 * Turns a dotted version string into a FileVersion and compares it with a file's FileVersionInfo,
 * most significant part first. It also reads the Description attribute of an UpdatePriority value.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Common.Primitives.Enums;

namespace Updater.Lib
{
    public static class Extensions
    {
        #region Methods

        public static FileVersion ToFileVersion(this string version)
        {
            var split = version.Split(new[] {'.'});
            if (split.Count() != 4 || !split.All(x => x.All(char.IsDigit) && int.TryParse(x, out _))) return null;
            return new FileVersion
            {
                MajorPart = int.Parse(split[0]),
                MinorPart = int.Parse(split[1]),
                BuildPart = int.Parse(split[2]),
                PrivatePart = int.Parse(split[3])
            };
        }

        public static bool IsNewer(this FileVersion otherVersion, FileVersionInfo currentVersion)
        {
            if (currentVersion.FileMajorPart != otherVersion.MajorPart) return currentVersion.FileMajorPart < otherVersion.MajorPart;
            if (currentVersion.FileMinorPart != otherVersion.MinorPart) return currentVersion.FileMinorPart < otherVersion.MinorPart;
            if (currentVersion.FileBuildPart != otherVersion.BuildPart) return currentVersion.FileBuildPart < otherVersion.BuildPart;
            // When the first three parts are equal, the private part decides; equal versions give
            // false.
            return currentVersion.FilePrivatePart < otherVersion.PrivatePart;
        }

        public static bool IsOlder(this FileVersion otherVersion, FileVersionInfo currentVersion)
        {
            if (currentVersion.FileMajorPart != otherVersion.MajorPart) return currentVersion.FileMajorPart > otherVersion.MajorPart;
            if (currentVersion.FileMinorPart != otherVersion.MinorPart) return currentVersion.FileMinorPart > otherVersion.MinorPart;
            if (currentVersion.FileBuildPart != otherVersion.BuildPart) return currentVersion.FileBuildPart > otherVersion.BuildPart;
            return currentVersion.FilePrivatePart > otherVersion.PrivatePart;
        }

        public static bool IsSameVersion(this FileVersion otherVersion, FileVersionInfo currentVersion)
        {
            // All four parts must match.
            return currentVersion.FileMajorPart == otherVersion.MajorPart && currentVersion.FileMinorPart == otherVersion.MinorPart && currentVersion.FileBuildPart == otherVersion.BuildPart &&
                   currentVersion.FilePrivatePart == otherVersion.PrivatePart;
        }

        public static string ToDescription(this UpdatePriority value)
        {
            // Looks up the enum member's field by its name and takes its first
            // DescriptionAttribute; a member without one falls back to its name.
            var attributes = (DescriptionAttribute[]) value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        #endregion Methods
    }
}
