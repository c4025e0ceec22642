/*
 * One trade order: ticket, parent ticket and magic number, an account balance and equity snapshot,
 * prices, lot sizes, profit and costs, symbol, times, operation type, and the source terminal's
 * guid and hash.
 */
using System;

using Common.Primitives.Enums;

namespace Common.Dependency.Orders
{
    public interface IOrder
    {
        /// <summary>
        /// An int here, while IExpertData keeps AccountNumber as a string, so values need
        /// converting between the two.
        /// </summary>
        int AccountNumber { get; set; }

        long FirstParentTicket { get; set; }

        long GmtVsLocalTimeDifferenceInHours { get; set; }

        long MagicNumber { get; set; }

        long Ticket { get; set; }

        double AccountBalance { get; set; }

        double AccountEquity { get; set; }

        double Commission { get; set; }

        double CurrentMarketPrice { get; set; }

        double CurrentProfit { get; set; }

        double Entry { get; set; }

        double Lot { get; set; }

        double PreviousLot { get; set; }

        double StopLoss { get; set; }

        double Swap { get; set; }

        double TakeProfit { get; set; }

        string Comment { get; set; }

        /// <summary>
        /// A string here, while IExpertData.Guid is a System.Guid.
        /// </summary>
        string GuidSourceTerminal { get; set; }

        string TerminalHash { get; set; }

        string Symbol { get; set; }

        /// <summary>
        /// Only the expiry date is nullable; OpenTime cannot be null.
        /// </summary>
        DateTime? ExpirationDate1 { get; set; }

        DateTime OpenTime { get; set; }

        OpType Operation { get; set; }

        /// <summary>
        /// IsMarket and IsPending are get-only, so the implementation works them out instead of
        /// having them set.
        /// </summary>
        bool IsMarket { get; }

        bool IsPending { get; }
    }
}
