using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Dependency;
using Common.Dependency.Orders;
using Common.Dependency.Schema;
using Common.Primitives.Enums;
using WelroTor.Lib.Copier2Common.OrdersManagement;
using WelroTor.Lib.Data.Orders;
using WelroTor.Lib.UI;

namespace WelroTor.App.Orders
{
    /// <summary>
    /// Keeps each terminal's latest orders and shows them as source rows, each with the receivers'
    /// copies of it.
    /// </summary>
    public abstract class OrdersViewModel : BaseViewModel
    {
        private readonly ConcurrentDictionary<string, ITerminalOrders> _terminals = new ConcurrentDictionary<string, ITerminalOrders>();

        public ObservableCollection<SourceGridOrder> Rows { get; } = new ObservableCollection<SourceGridOrder>();

        public void SaveOrders(ITerminalOrders orders)
        {
            _terminals[orders.TerminalHash ?? string.Empty] = orders;
            var sources = Host.GetService<ISchemaViewModel>().GetAllExpertData()
                .Where(e => e.EaType is EaType.MtSource or EaType.CtSource)
                .Select(e => e.TerminalHash)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            var rows = Group(_terminals.Values.ToList(), sources.Contains);
            Host.Dispatcher.Invoke(() =>
            {
                Rows.Clear();
                rows.ForEach(Rows.Add);
            });
        }

        /// <summary>
        /// A receiver's order is a copy of the source order whose ticket is its FirstParentTicket.
        /// </summary>
        public static List<SourceGridOrder> Group(IReadOnlyCollection<ITerminalOrders> terminals, Func<string, bool> isSource)
        {
            var copies = terminals.Where(t => !isSource(t.TerminalHash))
                .SelectMany(t => t.OfType<Order>().Select(order => (Order: order, Hash: t.TerminalHash)))
                .ToList();
            return terminals.Where(t => isSource(t.TerminalHash))
                .SelectMany(t => t.OfType<Order>().Select(order =>
                {
                    var row = GridOrderBase.GetGridOrder<SourceGridOrder>(order, t.TerminalHash);
                    row.ReceiverOrders = copies.Where(c => c.Order.FirstParentTicket == order.Ticket).Select(c =>
                    {
                        var copy = GridOrderBase.GetGridOrder<ReceiverGridOrder>(c.Order, c.Hash);
                        copy.SourceOrderID = (int)order.Ticket;
                        return copy;
                    }).ToList();
                    return row;
                }))
                .ToList();
        }
    }

    public class OpenOrdersViewModel : OrdersViewModel, IOpenOrdersViewModel
    {
    }

    public class HistoryOrdersViewModel : OrdersViewModel, IHistoryOrdersViewModel
    {
    }
}
