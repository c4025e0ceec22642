/*
 * Holds one order as a terminal reports it: account balance and equity, ticket and magic number,
 * prices, SL/TP, lots, costs and profit, and the hash and guid of the terminal it comes from. Its
 * Operation alone decides the two flags at the end.
 */
using System;
using Common.Dependency.Orders;
using Common.Primitives.Enums;

namespace WelroTor.Lib.Data.Orders
{
    /// <summary>
    /// One order as a terminal reports it.
    /// </summary>
    public class Order : IOrder
    {
        public int AccountNumber { get; set; }
        public long FirstParentTicket { get; set; }
        public long GmtVsLocalTimeDifferenceInHours { get; set; }
        public long MagicNumber { get; set; }
        public long Ticket { get; set; }
        public double AccountBalance { get; set; }
        public double AccountEquity { get; set; }
        public double Commission { get; set; }
        public double CurrentMarketPrice { get; set; }
        public double CurrentProfit { get; set; }
        public double Entry { get; set; }
        public double Lot { get; set; }
        public double PreviousLot { get; set; }
        public double StopLoss { get; set; }
        public double Swap { get; set; }
        public double TakeProfit { get; set; }
        public string Comment { get; set; }
        public string GuidSourceTerminal { get; set; }
        public string TerminalHash { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Nullable, unlike OpenTime, so an order can come without an expiration date.
        /// </summary>
        public DateTime? ExpirationDate1 { get; set; }
        public DateTime OpenTime { get; set; }
        public OpType Operation { get; set; }

        /// <summary>
        /// Stop-limit operations count as market here and as pending below, so both flags are true
        /// for them. Buy and Sell set only IsMarket, and the limit and stop types set only
        /// IsPending.
        /// </summary>
        public bool IsMarket => Operation is OpType.Buy or OpType.Sell or OpType.BuyStopLimit or OpType.SellStopLimit;

        public bool IsPending => Operation is OpType.BuyLimit or OpType.SellLimit or OpType.BuyStop or OpType.SellStop or OpType.BuyStopLimit or OpType.SellStopLimit;
    }
}
