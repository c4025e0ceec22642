using System.Linq;
using System.Net.Http;
using System.Text;
using MetaTrader.Lib.Services.Orders;
using WelroTor.Lib.Copier2Common;
using WelroTor.Tests.Core;
using Xunit;

namespace WelroTor.Tests.MetaTrader
{
    public class MtOrdersServiceTests
    {
        [Fact]
        public void OrdersPostedByTheEasReachTheOpenAndHistoryGrids()
        {
            TestHost.Init();
            var port = MtHttpMessageServiceTests.FreePort();
            var listener = new MtHttpMessageService();
            _ = listener.Start("http://localhost", port);
            using var http = new HttpClient();
            try
            {
                using var subscription = new MtOrdersService(listener).Start();
                void Post(string body) =>
                    http.PostAsync($"http://localhost:{port}/", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

                Post("{\"Operation\":1,\"Hash\":\"ab12\",\"Orders\":[{\"Ticket\":7,\"Symbol\":\"EURUSD\",\"Lot\":0.1},{\"Ticket\":8,\"Symbol\":\"GBPUSD\",\"Operation\":2}]}");
                Assert.True(TestHost.OpenOrders.Saved.TryTake(out var open, 5000));
                Assert.Equal("ab12", open.TerminalHash);
                Assert.Equal(new long[] { 7, 8 }, open.Select(o => o.Ticket));

                Post("{\"Operation\":2,\"Hash\":\"cd34\",\"Orders\":[]}");
                Assert.True(TestHost.HistoryOrders.Saved.TryTake(out var history, 5000));
                Assert.Equal("cd34", history.TerminalHash);
                Assert.Empty(history);
                Assert.Empty(TestHost.OpenOrders.Saved);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
