/*
 * Open orders view model with the same SaveOrders(ITerminalOrders) contract as the history orders
 * view model.
 */
namespace Common.Dependency.Orders
{
    public interface IOpenOrdersViewModel
    {
        void SaveOrders(ITerminalOrders orders);
    }
}
