/*
 * Chart reference keyed by path. Equals and GetHashCode both ignore case under the current
 * culture, so paths that differ only in case match, and two null paths are equal.
 */
using Common.Dependency.Data;
using System;

namespace WelroTor.Lib.Data.Chart
{
    public class ChartInfo : IChartInfo
    {
        public string? Path { get; set; }
        public ChartInfo() { }
        public ChartInfo(string chartPath) => Path = chartPath;

        public override bool Equals(object? obj) {
            if (obj is not ChartInfo other) {
                return false;
            }
            return Path?.Equals(other.Path, StringComparison.CurrentCultureIgnoreCase) ?? other.Path is null;
        }

        public override int GetHashCode() {
            return Path is null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(Path);
        }
    }
}
