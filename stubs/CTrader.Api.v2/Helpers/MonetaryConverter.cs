// Stand-in for the cTrader Open API helpers: protocol money and volumes are in cents.
using System;

namespace CTrader.Api.v2.Helpers
{
    public static class MonetaryConverter
    {
        /// <summary>
        /// Cents to units: 150 gives 1.5.
        /// </summary>
        public static double FromMonetary(double value)
        {
            return value / 100;
        }

        /// <summary>
        /// Units to cents: 1.5 gives 150.
        /// </summary>
        public static long ToMonetary(this double value)
        {
            return (long)Math.Round(value * 100);
        }
    }
}
