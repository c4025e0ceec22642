using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CTrader.Api.v2;
using Google.Protobuf;

namespace CTrader.Lib.v2.Trading.Services
{
    /// <summary>
    /// The connection to the Open API: a live and a demo client, the requests with their answers,
    /// and the reconnect.
    /// </summary>
    public interface IApiService : IDisposable
    {
        /// <summary>
        /// Raised after each (re)connection, once both clients are application-authorised.
        /// </summary>
        event Action Connected;

        /// <summary>
        /// Raised when a stream is lost, before the clients are replaced.
        /// </summary>
        event Action BeforeReconnectingEvent;

        bool IsConnected { get; }

        /// <summary>
        /// True once disposed.
        /// </summary>
        bool IsDisabled { get; }

        IObservable<IMessage> LiveObservable { get; }

        IObservable<IMessage> DemoObservable { get; }

        Task Connect();

        Task AuthorizeAccount(long accountId, bool isLive, string accessToken, CancellationToken token);

        Task<ProtoOARefreshTokenRes> RefreshTokens(bool isLive, string refreshToken, CancellationToken token);

        Task<ProtoOATrader> GetTrader(long accountId, bool isLive);

        Task<ProtoOAAsset[]> GetAssets(long accountId, bool isLive);

        Task<ProtoOALightSymbol[]> GetLightSymbols(long accountId, bool isLive);

        Task<SymbolModel[]> GetSymbolModels(long accountId, bool isLive, ProtoOALightSymbol[] lightSymbols, ProtoOAAsset[] assets);

        Task<IEnumerable<ProtoOALightSymbol>> GetConversionSymbols(long accountId, bool isLive, long baseAssetId, long quoteAssetId);

        Task<IReadOnlyList<ProtoOACtidTraderAccount>> GetAccountsList(string accessToken);

        Task<ProtoOAReconcileRes> GetAccountOrders(long accountId, bool isLive);

        Task<List<ProtoOADeal>> GetDeals(long accountId, bool isLive, DateTimeOffset from, DateTimeOffset to);

        Task SubscribeToSpots(long accountId, bool isLive, long[] symbolIds);

        void CreateNewOrder(OrderModel order, long accountId, bool isLive);

        OpenClient GetClient(bool isLive);

        /// <summary>
        /// Sends without waiting for an answer (trading requests answer with execution events).
        /// </summary>
        void EnqueueMessage(IMessage message, ProtoOAPayloadType payloadType, OpenClient client);
    }
}
