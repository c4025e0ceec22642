namespace CTrader.Lib.v2.Pipelines
{
    /// <summary>
    /// One filter or modifier step; false stops the pipeline.
    /// </summary>
    public interface IPipelineHandler
    {
        bool Handle();
    }
}
