using Common.Dependency;
using Common.Dependency.Schema;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Orders;
using System;
using System.ComponentModel;

namespace WelroTor.Lib.Copier2Common.OrdersManagement
{
    public class GridOrderBase
    {
        [Browsable(false)]
        public string? TerminalHash { get; set; }

        [DisplayName("Account name")]
        public string TerminalName => GetTerminalNameByHash();

        /// <summary>
        /// Scans all expert data on every read and returns the scheme name of the first entry whose
        /// hash matches. Returns an empty string when nothing matches.
        /// </summary>
        private string GetTerminalNameByHash()
        {
            var terminalData = Host.GetService<ISchemaViewModel>().GetAllExpertData();
            foreach (var terminal in terminalData)
            {
                if (string.Equals(terminal.TerminalHash, TerminalHash, StringComparison.CurrentCultureIgnoreCase))
                    return terminal.NameInScheme;
            }

            return string.Empty;
        }

        public double CurrentMarketPrice { get; set; }
        public long Ticket { get; set; }
        public OpType Operation { get; set; }
        public string? Symbol { get; set; }
        public double Entry { get; set; }
        public double StopLoss { get; set; }//SL
        public double TakeProfit { get; set; }
        public double Lot { get; set; }
        public DateTime OpenTime { get; set; }

        [Browsable(false)]
        public DateTime? ExpirationDate { get; set; }

        public string? Comment { get; set; }

        [Browsable(false)]
        public long MagicNumber { get; set; }

        public double CurrentProfit { get; set; }
        [Browsable(false)]
        public long FirstParentTicket { get; set; }

        public double Swap { get; set; }
        public double Commission { get; set; }

        /// <summary>
        /// The stop-limit operations count as both market and pending, so IsMarket and IsPending
        /// can both be true for the same order.
        /// </summary>
        [Browsable(false)]
        public bool IsMarket => Operation is OpType.Buy or OpType.Sell or OpType.BuyStopLimit or OpType.SellStopLimit;

        [Browsable(false)]
        public bool IsPending => Operation is OpType.BuyLimit or OpType.SellLimit or OpType.BuyStop or OpType.SellStop or OpType.BuyStopLimit or OpType.SellStopLimit;

        /// <summary>
        /// The new() constraint lets one method build any row subclass. Fields a subclass adds,
        /// such as SourceOrderID or ReceiverOrders, keep their constructor defaults. ExpirationDate
        /// is read from ExpirationDate1.
        /// </summary>
        public static T GetGridOrder<T>(Order terminalOrder, string terminalHash) where T : GridOrderBase, new()
        {
            return new T()
            {
                Ticket = terminalOrder.Ticket,
                Operation = terminalOrder.Operation,
                Symbol = terminalOrder.Symbol,
                Entry = terminalOrder.Entry,
                StopLoss = terminalOrder.StopLoss,
                TakeProfit = terminalOrder.TakeProfit,
                Lot = terminalOrder.Lot,
                OpenTime = terminalOrder.OpenTime,
                ExpirationDate = terminalOrder.ExpirationDate1,
                Comment = terminalOrder.Comment,
                MagicNumber = terminalOrder.MagicNumber,
                CurrentProfit = terminalOrder.CurrentProfit,
                CurrentMarketPrice = terminalOrder.CurrentMarketPrice,
                FirstParentTicket = terminalOrder.FirstParentTicket,
                Swap = terminalOrder.Swap,
                Commission = terminalOrder.Commission,
                TerminalHash = terminalHash
            };
        }
    }
}
