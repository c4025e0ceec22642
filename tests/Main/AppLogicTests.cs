/*
 * Tests app-level logic that needs no terminal. SortService orders terminals by one field, and a
 * tag can group them by terminal type first. OrdersViewModel.Group pairs source orders with
 * receiver copies through FirstParentTicket. OpenOrdersViewModel.Keep merges single-order updates
 * into the set it keeps. Trial counts the days left and limits the number of terminals.
 */
using System;
using System.Linq;
using Common.Dependency.Orders;
using Common.Primitives.Enums;
using WelroTor.App;
using WelroTor.App.Orders;
using WelroTor.App.Sorting;
using WelroTor.Lib.Copier2Common.OrdersManagement;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Data.Orders;
using Xunit;

namespace WelroTor.Tests.Main
{
    public class AppLogicTests
    {
        [Fact]
        public void TerminalsSortByEachTypeAndByTerminalTypeFirstWhenTagged()
        {
            // The three terminals are built so that each sort key orders them differently: numeric
            // and non-numeric account numbers, brokers and names in mixed case, and distinct
            // dates, deal counts and uptimes.
            var a = new SourceData { TradingPlatform = TradingPlatform.Mt5Terminal, NameInScheme = "beta", AccountNumber = "900", AccountBroker = "Zeta", AccountName = "Ann", InstallDate = new DateTime(2025, 1, 1), CountDeal = 5, LastSessionActiveTerminal = TimeSpan.FromHours(9) };
            var b = new CtSourceData { NameInScheme = "Alpha", AccountNumber = "1000", AccountBroker = "alpha", AccountName = "Bob", InstallDate = new DateTime(2024, 1, 1), CountDeal = 9, LastSessionActiveTerminal = TimeSpan.FromHours(1) };
            var c = new SourceData { TradingPlatform = TradingPlatform.Mt4Terminal, NameInScheme = "gamma", AccountNumber = "x", AccountBroker = "Mid", AccountName = "ann2", InstallDate = new DateTime(2026, 1, 1), CountDeal = 1, LastSessionActiveTerminal = TimeSpan.FromHours(5) };
            var items = new ExpertData[] { a, b, c };
            string Names(TerminalSortType type, TerminalSortTag tag = TerminalSortTag.Disable) =>
                string.Join(",", SortService.Sort(items, i => i, type, tag).Select(i => i.NameInScheme));

            // Disable keeps the input order. For AccountNumber, 900 comes before 1000, so the
            // numbers are compared as numbers, and the non-numeric "x" comes last.
            Assert.Equal("beta,Alpha,gamma", Names(TerminalSortType.Disable));
            Assert.Equal("beta,Alpha,gamma", Names(TerminalSortType.AccountNumber));
            Assert.Equal("Alpha,beta,gamma", Names(TerminalSortType.NameTerminal));
            // The brokers "alpha", "Mid" and "Zeta" come out in that order, so the comparison
            // ignores case; an ordinal compare would put "alpha" last. Account names sort the same
            // way: Ann, ann2, Bob.
            Assert.Equal("Alpha,gamma,beta", Names(TerminalSortType.NameBroker));
            Assert.Equal("beta,gamma,Alpha", Names(TerminalSortType.AccountName));
            Assert.Equal("Alpha,beta,gamma", Names(TerminalSortType.InstallDate));
            // Install dates sort oldest first. Deal counts (9, 5, 1) and uptimes (9h, 5h, 1h) sort
            // highest first.
            Assert.Equal("Alpha,beta,gamma", Names(TerminalSortType.FreqOfUseCountDeal));
            Assert.Equal("beta,gamma,Alpha", Names(TerminalSortType.FreqOfUseUpTime));
            // With a tag, terminals are first grouped by type. Ascending gives MT4 (gamma), MT5
            // (beta), then cTrader (Alpha). Descending reverses that grouping, which is why name
            // sorting here yields Alpha, beta, gamma.
            Assert.Equal("gamma,beta,Alpha", Names(TerminalSortType.Disable, TerminalSortTag.Ascending));
            Assert.Equal("Alpha,beta,gamma", Names(TerminalSortType.NameTerminal, TerminalSortTag.Descending));
        }

        /// <summary>
        /// Sets the hash only on the terminal, not on each order. Every order gets the same symbol.
        /// </summary>
        private static TerminalOrders Terminal(string hash, params (long Ticket, long Parent)[] orders)
        {
            var terminal = new TerminalOrders { TerminalHash = hash };
            terminal.AddRange(orders.Select(o => new Order { Ticket = o.Ticket, FirstParentTicket = o.Parent, Symbol = "EURUSD" }));
            return terminal;
        }

        [Fact]
        public void OrdersGroupIntoSourceRowsWithTheirReceiverCopies()
        {
            // The predicate marks "s1" as the only source terminal, so rows come only from its
            // orders. 501 and 701 share parent 10 with source 11, and 702 names source 12's
            // ticket. 502's zero parent matches nothing, so zero is no link.
            var rows = OrdersViewModel.Group(new ITerminalOrders[]
            {
                Terminal("r1", (501, 10), (502, 0)),
                Terminal("s1", (11, 10), (12, 0)),
                Terminal("r2", (701, 10), (702, 12)),
            }, hash => hash.StartsWith("s"));

            Assert.Equal(new long[] { 11, 12 }, rows.Select(r => r.Ticket));
            Assert.Equal("s1", rows[0].TerminalHash);
            // Copies keep the order of their terminals (r1, then r2), and each copy gets
            // SourceOrderID set to the ticket of the row it joins.
            Assert.Equal(new[] { ("r1", 501L), ("r2", 701L) }, rows[0].ReceiverOrders.Select(r => (r.TerminalHash, r.Ticket)));
            Assert.All(rows[0].ReceiverOrders, r => Assert.Equal(11, r.SourceOrderID));
            Assert.Equal(702, Assert.Single(rows[1].ReceiverOrders).Ticket);
        }

        [Fact]
        public void CTraderSingleOrderUpdatesGroupByTheirOwnTerminalAndTicket()
        {
            // Each Keep call gets a one-order batch, as single updates arrive. The call returns
            // the whole kept set, which is then passed to Group.
            var grid = new OpenOrdersViewModel();
            TerminalOrders One(string hash, long ticket, long parent, double profit = 0) =>
                new TerminalOrders { new Order { TerminalHash = hash, Ticket = ticket, FirstParentTicket = parent, CurrentProfit = profit, Symbol = "EURUSD" } };
            grid.Keep(One("s1", 11, 11));
            grid.Keep(One("r1", 501, 11));
            grid.Keep(One("s1", 12, 12));
            // A batch holding only null adds nothing, and the call does not fail.
            grid.Keep(new TerminalOrders { null });
            // This update repeats terminal s1 and ticket 11 with a profit of 5. It replaces the
            // earlier order instead of adding a third row.
            var rows = OrdersViewModel.Group(grid.Keep(One("s1", 11, 11, 5)), hash => hash.StartsWith("s"));

            Assert.Equal(new[] { (11L, 5.0), (12L, 0.0) }, rows.Select(r => (r.Ticket, r.CurrentProfit)));
            Assert.Equal(("r1", 501L), (Assert.Single(rows[0].ReceiverOrders).TerminalHash, rows[0].ReceiverOrders[0].Ticket));
            Assert.Empty(rows[1].ReceiverOrders);

            // The source order reaches history: it leaves the open grid, its copy stays unmatched.
            rows = OrdersViewModel.Group(grid.Keep(One("s1", 11, 11), true), hash => hash.StartsWith("s"));
            Assert.Equal(12, Assert.Single(rows).Ticket);
        }

        [Fact]
        public void TrialCountsDaysFromTheKeptDateAndLimitsTerminals()
        {
            var today = new DateTime(2026, 12, 13);
            // A kept date equal to today gives 30 days. A date far in the past, a date after
            // today, and the dotted day-first form all give 0.
            Assert.Equal(30, Trial.DaysLeft("2026-12-13", today));
            Assert.Equal(0, Trial.DaysLeft("2025-01-01", today));
            Assert.Equal(0, Trial.DaysLeft("2026-12-20", today));
            Assert.Equal(0, Trial.DaysLeft("13.12.2026", today));

            // A source is allowed when the count is 1. A receiver is refused when the count is 2.
            Assert.True(Trial.CanAdd(RoleType.Source, 1));
            Assert.False(Trial.CanAdd(RoleType.Receiver, 2));
        }
    }
}
