/*
 * History orders view model that takes a terminal's orders through SaveOrders.
 */
namespace Common.Dependency.Orders
{
    public interface IHistoryOrdersViewModel
    {
        void SaveOrders(ITerminalOrders orders);
    }
}
