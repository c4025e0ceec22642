/*
 * Declares the account-level trading contract over an IApiService: connecting and authorising,
 * refreshing tokens, reading the account model and the account list, three update channels that
 * each have a matching Stop method, placing market or pending orders, and spot subscription and
 * reconciliation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Trading.Info;
using CTrader.Lib.v2.Trading.Request;

namespace CTrader.Lib.v2.Trading.Services
{
    /// <summary>
    /// One account's trading over an IApiService: its model, its update channels and new orders.
    /// </summary>
    public interface ITradingService : IDisposable
    {
        /// <summary>
        /// Unlike the Action events of IApiService, its handlers return a Task, so they can be
        /// asynchronous.
        /// </summary>
        event Func<Task> AfterReconnectingEvent;

        /// <summary>
        /// Api is read-only here; SetApi is the only declared way to replace it.
        /// </summary>
        IApiService Api { get; }

        void SetApi(IApiService apiService);

        Task Connect();

        /// <summary>
        /// This overload names the account and whether it is live; the other overload takes only
        /// the access token.
        /// </summary>
        Task Authorize(long accountId, bool isLive, string accessToken);

        Task Authorize(string accessToken);

        Task<RefreshTokenModel> RefreshTokens(bool isLive, string refreshToken, CancellationToken token);

        Task<AccountModel> GetAccountModel(long id, bool isLive);

        Task<IReadOnlyList<ProtoOACtidTraderAccount>> GetAccounts(string accessToken);

        /// <summary>
        /// Each channel getter pairs with a Stop method: StopPositionUpdates, StopErrors and
        /// StopOrderUpdates.
        /// </summary>
        Channel<UpdatePositionModel> GetPositionChannel();

        void StopPositionUpdates();

        Channel<ErrorInfo> GetErrorsChannel();

        void StopErrors();

        Channel<UpdatePendingOrderModel> GetOrderUpdatesChannel();

        void StopOrderUpdates();

        void CreateNewMarketOrder(NewPositionRequest orderRequest);

        void CreateNewPendingOrder(NewPendingOrderRequest orderRequest);

        Task SubscribeSymbolsToSpot();

        /// <summary>
        /// With params, callers may pass the symbol ids one by one, as an array, or not at all.
        /// </summary>
        Task SpotWait(params long[] symbolIds);

        Task Reconcile();
    }
}
