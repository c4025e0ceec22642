using System.Collections.Generic;

namespace Common.Dependency.Orders
{
    /// <summary>
    /// The orders of one terminal, tagged with the hash of the terminal they came from.
    /// </summary>
    public interface ITerminalOrders : IList<IOrder>
    {
        string TerminalHash { get; set; }
    }
}
