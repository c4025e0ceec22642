/*
 * Holds one settable path string for a chart.
 */
namespace Common.Dependency.Data
{
    public interface IChartInfo
    {
        string Path { get; set; }
    }
}
