/*
 * Tests MtOrdersService end to end. An MtHttpMessageService listens on a free localhost port, and
 * JSON bodies posted the way the EAs post them are sent by their Operation field to the open grid
 * (1) or the history grid (2). Both grids are registered with TestHost. Saving happens after the
 * HTTP reply, so the test polls the grids instead of reading them right away.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Common.Dependency.Orders;
using MetaTrader.Lib.Services.Orders;
using WelroTor.Lib.Copier2Common;
using WelroTor.Tests.Core;
using Xunit;

namespace WelroTor.Tests.MetaTrader
{
    public class MtOrdersServiceTests
    {
        /// <summary>
        /// Polls up to 50 times at 100 ms, about five seconds, for a batch with this hash. It then
        /// asserts there is exactly one such batch.
        /// </summary>
        private static ITerminalOrders Received(TestOrderGrid grid, string hash)
        {
            for (var i = 0; i < 50 && !grid.Saved.Any(o => o.TerminalHash == hash); i++)
                Thread.Sleep(100);
            return Assert.Single(grid.Saved, o => o.TerminalHash == hash);
        }

        [Fact]
        public void OrdersPostedByTheEasReachTheOpenAndHistoryGrids()
        {
            TestHost.Init();
            var port = MtHttpMessageServiceTests.FreePort();
            var listener = new MtHttpMessageService();
            // The task returned by Start is discarded. The finally block stops the listener so the
            // port is freed even when an assertion fails.
            _ = listener.Start("http://localhost", port);
            using var http = new HttpClient();
            try
            {
                using var subscription = new MtOrdersService(listener).Start();
                void Post(string body) =>
                    http.PostAsync($"http://localhost:{port}/", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

                // The message-level Operation 1 routes the batch to the open grid. The second
                // order's own Operation field is a property of that order, not of the message. The
                // tickets come back in posted order.
                Post("{\"Operation\":1,\"Hash\":\"ab12\",\"Orders\":[{\"Ticket\":7,\"Symbol\":\"EURUSD\",\"Lot\":0.1},{\"Ticket\":8,\"Symbol\":\"GBPUSD\",\"Operation\":2}]}");
                var open = Received(TestHost.OpenOrders, "ab12");
                Assert.Equal(new long[] { 7, 8 }, open.Select(o => o.Ticket));

                // Operation 2 with an empty Orders list still delivers an empty batch to the
                // history grid and nothing to the open grid.
                Post("{\"Operation\":2,\"Hash\":\"cd34\",\"Orders\":[]}");
                Assert.Empty(Received(TestHost.HistoryOrders, "cd34"));
                Assert.DoesNotContain(TestHost.OpenOrders.Saved, o => o.TerminalHash == "cd34");
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
