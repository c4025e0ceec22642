namespace CTrader.Lib.v2.Interaction.Source
{
    /// <summary>
    /// Copy a new position only once it is Pips in profit (IsProfit) or in loss (IsLoss).
    /// </summary>
    public class PipsLevelSettings : ICtSettings
    {
        public bool IsProfit { get; set; }

        public bool IsLoss { get; set; }

        public int Pips { get; set; }
    }
}
