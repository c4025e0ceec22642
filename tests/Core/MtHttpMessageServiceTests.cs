/*
 * Posts JSON to the MetaTrader message service over HTTP and checks that a valid message reaches a
 * subscriber with its fields parsed, while a malformed body is still answered 200 and neither
 * stops the listener nor produces a message.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WelroTor.Lib.Copier2Common;
using WelroTor.Lib.Data;
using Xunit;

namespace WelroTor.Tests.Core
{
    public class MtHttpMessageServiceTests
    {
        /// <summary>
        /// Binding to port 0 makes the system pick a free port; the listener is stopped at once so
        /// the caller can bind that port.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private class Collector : IObserver<MsgFromMt>
        {
            /// <summary>
            /// A BlockingCollection lets the test wait for a message with a timeout instead of
            /// sleeping.
            /// </summary>
            public readonly BlockingCollection<MsgFromMt> Messages = new BlockingCollection<MsgFromMt>();
            public void OnNext(MsgFromMt value) => Messages.Add(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        [Fact]
        public void PostedMessagesReachSubscribersAndABadOneDoesNotStopTheListener()
        {
            var port = FreePort();
            var service = new MtHttpMessageService();
            var collector = new Collector();
            using var subscription = service.Subscribe(collector);
            // The returned task is discarded; the listener is checked only through the posts
            // below.
            _ = service.Start("http://localhost", port);
            using var http = new HttpClient();
            try
            {
                HttpResponseMessage Post(string body) =>
                    http.PostAsync($"http://localhost:{port}/", new StringContent(body, Encoding.UTF8, "application/json")).Result;

                // The malformed body is answered 200 all the same, and the next post proves the
                // listener still runs.
                Assert.Equal(HttpStatusCode.OK, Post("{ not json").StatusCode);
                // Operation 1 is read as UpdateOpenOrders, and an order with Operation 0 counts as
                // a market order.
                Assert.Equal(HttpStatusCode.OK, Post("{\"Operation\":1,\"Hash\":\"ab12\",\"Orders\":[{\"Ticket\":7,\"Symbol\":\"EURUSD\",\"Operation\":0,\"Lot\":0.1}]}").StatusCode);

                Assert.True(collector.Messages.TryTake(out var message, 5000));
                Assert.Equal(MtOperation.UpdateOpenOrders, message.Operation);
                Assert.Equal("ab12", message.Hash);
                var order = Assert.Single(message.Orders);
                Assert.Equal(7, order.Ticket);
                Assert.True(order.IsMarket);
                // A further 200 ms with nothing arriving shows the malformed post produced no
                // message.
                Assert.False(collector.Messages.TryTake(out _, 200));
            }
            finally
            {
                // Stopped in finally so the port is released even when an assertion fails.
                service.Stop();
            }
        }
    }
}
