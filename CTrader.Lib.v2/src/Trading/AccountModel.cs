using System;
using System.Collections.Generic;
using System.Linq;

namespace CTrader.Lib.v2.Trading
{
    /// <summary>
    /// The authorised account: trader, symbols, positions and pending orders; money in units of
    /// the deposit asset.
    /// </summary>
    public class AccountModel
    {
        public long Id { get; set; }

        public bool IsLive { get; set; }

        public SymbolModel[] Symbols { get; set; }

        public ProtoOATrader Trader { get; set; }

        public DateTimeOffset RegistrationTime { get; set; }

        public double Balance { get; set; }

        public IReadOnlyCollection<ProtoOAAsset> Assets { get; set; }

        public ProtoOAAsset DepositAsset { get; set; }

        public double Equity { get; private set; }

        public double FreeMargin { get; private set; }

        public List<PositionModel> Positions { get; } = new List<PositionModel>();

        public List<PendingOrderModel> PendingOrders { get; } = new List<PendingOrderModel>();

        /// <summary>
        /// Equity is the balance plus the positions' net profit; free margin is equity less the
        /// margin the positions hold (volume at the open price, in the deposit asset, over the
        /// leverage).
        /// </summary>
        public void UpdateStatus()
        {
            var positions = Positions.ToArray();
            var leverage = Trader.LeverageInCents / 100d;
            var margin = positions.Sum(p => p.Symbol.TickValue / Math.Pow(10, -p.Symbol.Data.Digits) * p.Price * p.Volume / 100d / leverage);

            Equity = Math.Round(Balance + positions.Sum(p => p.NetProfit), 2);
            FreeMargin = Math.Round(Equity - margin, 2);
        }
    }
}
