/*
 * Drives a cTrader session through the run's shared host. The first test signs in with a token and
 * lists accounts through ITradingService. The second starts a ReceiverInteractor through CtAccount
 * and checks the loaded account model and the token refresh timing. The third breaks the
 * connection twice and waits for the session to connect again. CtAccount records each client the
 * interactor passes to its subscribe hook, so account.Client is the latest connection, and
 * Ct.Until polls for state that changes asynchronously.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Dependency;
using CTrader.Api.v2.Auth;
using CTrader.Lib.v2;
using CTrader.Lib.v2.Interaction.Receiver;
using CTrader.Lib.v2.Session;
using CTrader.Lib.v2.Trading.Services;
using Xunit;

namespace WelroTor.Tests.CTrader
{
    public class SessionTests
    {
        [Fact]
        public async Task SignInListsTheTokensLiveAndDemoAccountsAsTheBuilderNamesThem()
        {
            // Builds the shared host once, so Host.GetService below resolves the libraries'
            // services.
            TestHost.Init();
            var token = await TokenFactory.GetToken("code", new global::CTrader.Api.v2.Auth.App("id", "secret", "http://localhost:8585/"), "http://localhost:8585/apps/");
            var service = Host.GetService<ITradingService>();
            // The trading service is given the API service before Connect, and GetAccounts then
            // goes over that connection.
            service.SetApi(Host.GetService<IApiService>());
            await service.Connect();

            var accounts = await service.GetAccounts(token.AccessToken);
            // Each account is compared through AccountInfo.ToString, which gives texts such as
            // "Demo-7000001"; sorting makes the check independent of the order the accounts arrive
            // in.
            var items = accounts.Select(a => new AccountInfo { Id = (long)a.CtidTraderAccountId, IsLive = a.IsLive, Login = a.TraderLogin }.ToString());
            Assert.Equal(new[] { "Demo-7000001", "Live-7000002" }, items.OrderBy(i => i));

            // A refused request fails with the server's code instead of waiting for the timeout.
            var error = await Assert.ThrowsAnyAsync<Exception>(() => service.GetAccounts(string.Empty));
            Assert.Contains("CH_ACCESS_TOKEN_INVALID", error.Message);
            service.Dispose();
        }

        [Fact]
        public async Task StartLoadsTheAccountSubscribesPricesAndRefreshesTokensByTheExpiryInSeconds()
        {
            // Start hands the factory the subscribe hook and asserts that the terminal started.
            var account = await CtAccount<ReceiverInteractor>.Start(s => new ReceiverInteractor(s));
            var session = account.Interactor.Session;
            var model = session.Account;

            Assert.Equal(StatusType.Connected, session.StatusType);
            Assert.Equal(7000001, account.Interactor.Login);
            Assert.Equal(10000, model.Balance);
            Assert.Equal(new[] { "EURUSD", "GBPUSD", "USDJPY", "EURGBP" }, model.Symbols.Select(s => s.Name));
            // The fourth symbol, EURGBP, lists GBPUSD as its conversion symbol.
            Assert.Equal(new[] { "GBPUSD" }, model.Symbols[3].ConversionSymbols.Select(s => s.Name));
            var position = Assert.Single(model.Positions);
            // One tuple compares the position's id, volume and order id in a single assertion.
            Assert.Equal((1L, 1000000L, 1L), (position.Id, position.Volume, position.OrderId));
            Assert.Empty(model.PendingOrders);
            Assert.Equal((1.085, 1.0851), (model.Symbols[0].Bid, model.Symbols[0].Ask));
            Assert.Equal(50, position.NetProfit);

            // The start refreshed the tokens: the new expiry is in seconds (about a month).
            Assert.Equal(2628000, session.Info.ExpiresIn);
            // IsNeedRefresh is private and takes no arguments, so it is reached by reflection and
            // invoked with null.
            var isNeedRefresh = typeof(SessionService).GetMethod("IsNeedRefresh", BindingFlags.NonPublic | BindingFlags.Instance);
            session.StartTime = DateTime.Now.AddHours(-1);
            Assert.False((bool)isNeedRefresh.Invoke(session, null));
            // With an expiry of 2628000 s, a start one hour ago is far from expiry, while a start
            // 2628000 - 60 s ago leaves 60 s before expiry and must count as needing a refresh.
            session.StartTime = DateTime.Now.AddSeconds(-2628000 + 60);
            Assert.True((bool)isNeedRefresh.Invoke(session, null));
            account.Interactor.Stop();
        }

        [Fact]
        public async Task ALostStreamOrARefusedTokenConnectsTheAccountAgain()
        {
            var account = await CtAccount<ReceiverInteractor>.Start(s => new ReceiverInteractor(s));
            var session = account.Interactor.Session;
            // A concurrent queue, because Ct.Until reads it while status events may still be
            // adding to it.
            var statuses = new ConcurrentQueue<StatusType>();
            session.UpdateStatusEvent += statuses.Enqueue;
            var lost = account.Client;

            // Disposing the client drops the stream, as a lost connection would.
            lost.Dispose();

            // Connecting again shows as a Wait status followed by Connected.
            await Ct.Until(() => statuses.Contains(StatusType.Wait) && session.StatusType == StatusType.Connected);
            // The hook received a new client, so account.Client has been replaced.
            Assert.NotSame(lost, account.Client);
            // The order must appear as a GBPUSD position, which shows that the session's model
            // follows the new client's events.
            await account.Client.Server.PlaceOrder(new ProtoOANewOrderReq { SymbolId = 2, OrderType = ProtoOAOrderType.Market, TradeSide = ProtoOATradeSide.Buy, Volume = 100000 });
            await Ct.Until(() => session.Account.Positions.Any(p => p.Symbol.Name == "GBPUSD"));

            // A refused access token refreshes the tokens in place, and the account is connected again.
            statuses.Clear();
            // The refresh token is kept so the check below can show that it was replaced.
            var refreshToken = session.Info.RefreshToken;
            // An empty access token is refused, as in the sign-in test, which starts the refresh
            // and the new connection.
            await account.Client.SendMessage(new ProtoOAAccountAuthReq { CtidTraderAccountId = 2000001, AccessToken = string.Empty }, ProtoOAPayloadType.ProtoOaAccountAuthReq);
            await Ct.Until(() => statuses.Contains(StatusType.Wait) && session.StatusType == StatusType.Connected);
            Assert.NotEqual(refreshToken, session.Info.RefreshToken);
            account.Interactor.Stop();
        }
    }
}
