/*
 * Order list tagged with its terminal's hash, usable wherever ITerminalOrders is expected.
 */
using Common.Dependency.Orders;
using System.Collections.Generic;

namespace WelroTor.Lib.Copier2Common.OrdersManagement
{
    public class TerminalOrders : List<IOrder>, ITerminalOrders
    {
        public string? TerminalHash { get; set; }
    }
}
