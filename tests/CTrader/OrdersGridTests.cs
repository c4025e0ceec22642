/*
 * Starts a source terminal, then drives its client's server with price ticks, an order placed
 * elsewhere and a close, and checks that rows in the open-orders grid follow the ticks and that a
 * closed position moves to the history grid. Each wait goes through Ct.Until, because the grids
 * change on the client's worker and not in the test's own calls.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Dependency.Orders;
using Common.Primitives.Enums;
using CTrader.Lib.v2.Interaction.Source;
using Xunit;

namespace WelroTor.Tests.CTrader
{
    public class OrdersGridTests
    {
        [Fact]
        public async Task PriceTicksFeedTheOpenOrdersGridAndACloseMovesTheRowToHistory()
        {
            var account = await CtAccount<SourceInteractor>.Start(s => new SourceInteractor(s));
            // Position 1 of this terminal only; the hash is new for each CtAccount, so rows from
            // other terminals in the same grids never match.
            bool Mine(IOrder o) => o.TerminalHash == account.Hash && o.Ticket == 1;

            await account.Client.Server.SetPrice(1, 1.086, 1.0861);
            // Bought 0.1 lot at 1.08000: 60.00 in profit at the new bid, shown at the new ask.
            await Ct.Until(() => TestHost.OpenOrders.Orders.Any(o => Mine(o) && o.CurrentProfit == 60));
            // The same predicate as the wait, so the row asserted is the one this tick updated.
            var row = TestHost.OpenOrders.Orders.First(o => Mine(o) && o.CurrentProfit == 60);
            // The account number is the account's Id, 2000001, not its Login, 7000001; entry is
            // the buy price and the market price is the new ask.
            Assert.Equal((1L, 0.1, OpType.Buy, "EURUSD", 1.08, 1.0861, 2000001),
                (row.FirstParentTicket, row.Lot, row.Operation, row.Symbol, row.Entry, row.CurrentMarketPrice, row.AccountNumber));

            // Another application buys: order 2 opens position 3, whose row carries the order's id as its copies do.
            await account.Client.Server.PlaceOrder(new ProtoOANewOrderReq { SymbolId = 1, OrderType = ProtoOAOrderType.Market, TradeSide = ProtoOATradeSide.Buy, Volume = 1000000 });
            // A further tick after the order, since the grid is fed by ticks.
            await account.Client.Server.SetPrice(1, 1.087, 1.0871);
            await Ct.Until(() => TestHost.OpenOrders.Orders.Any(o => o.TerminalHash == account.Hash && o.Ticket == 3));
            // Position 3 points back to order 2, while position 1 above has 1 as its first parent.
            Assert.Equal(2, TestHost.OpenOrders.Orders.First(o => o.TerminalHash == account.Hash && o.Ticket == 3).FirstParentTicket);

            // Another application closes the position.
            await account.Client.SendMessage(new ProtoOAClosePositionReq { CtidTraderAccountId = 2000001, PositionId = 1, Volume = 1000000 }, ProtoOAPayloadType.ProtoOaClosePositionReq);
            // Closing PositionId 1 moves ticket 1 to the history grid.
            await Ct.Until(() => TestHost.HistoryOrders.Orders.Any(Mine));
            // A history row no longer reports a market price.
            Assert.Equal(0, TestHost.HistoryOrders.Orders.First(Mine).CurrentMarketPrice);
            account.Interactor.Stop();
        }
    }
}
