using System.Collections.Generic;
using CTrader.Lib.v2.Pipelines;
using CTrader.Lib.v2.Trading;

namespace CTrader.Lib.v2.Interaction
{
    /// <summary>
    /// What the pipeline handlers may ask about the terminal's account.
    /// </summary>
    public interface IOrderInformer
    {
        IList<SymbolModel> GetSymbolCollection();

        int GetOrderCount();

        int GetOrderCountByDirection(string operation);

        int GetOrderCountBySymbol(string symbol);

        double GetSumLots(bool hasPendingOrders);

        FreeMarginFilterModel GetFreeMarginInfo(double volume, string symbolName, ProtoOATradeSide direction);

        bool HasPosition(string ticket);

        bool HasPendingOrder(string ticket);

        double GetPipsInPrice(string symbolName, int pips);

        double GetActualPrice(string symbolName, ProtoOATradeSide direction);

        double GetPriceInPips(string symbolName, double price);

        void SubscribeSymbolOnSpot(string symbolName);

        double GetCurrentLotVolume(string ticket);
    }

    /// <summary>
    /// The receiver's account also tells its leverage.
    /// </summary>
    public interface IReceiverOrderInformer : IOrderInformer
    {
        long GetLeverage();
    }

    /// <summary>
    /// The source's account also tells how many orders were opened per symbol while tracking.
    /// </summary>
    public interface ISourceOrderInformer : IOrderInformer
    {
        int GetOpenOrdersTrack(string symbol);
    }
}
