/*
 * Carries a margin check's figures; IsSuccess is true when either PredictMargin or LotSize is
 * nonzero.
 */
namespace CTrader.Lib.v2.Pipelines
{
    public class FreeMarginFilterModel
    {
        public bool IsSuccess => PredictMargin != 0 || LotSize != 0;
        public double PredictMargin { get; set; }
        public double FreeMargin { get; set; }
        public double Leverage { get; set; }
        public double LotSize { get; set; }
    }
}
