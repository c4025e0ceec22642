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
            Show(Keep(orders));
            // A cTrader order that reaches history leaves the open grid, as a closed MetaTrader
            // order leaves its terminal's next open set.
            if (orders.TerminalHash == null && this is IHistoryOrdersViewModel && Host.GetService<IOpenOrdersViewModel>() is OrdersViewModel open)
                open.Show(open.Keep(orders, true));
        }

        private void Show(IReadOnlyCollection<ITerminalOrders> terminals)
        {
            var sources = Host.GetService<ISchemaViewModel>().GetAllExpertData()
                .Where(e => e.EaType is EaType.MtSource or EaType.CtSource)
                .Select(e => e.TerminalHash)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            var rows = Group(terminals, sources.Contains);
            Host.Dispatcher.Invoke(() =>
            {
                Rows.Clear();
                rows.ForEach(Rows.Add);
            });
        }

        /// <summary>
        /// A list with a terminal hash is that terminal's whole set (MetaTrader) and replaces it. A
        /// list without one (cTrader) holds single orders: each updates, or with remove leaves, its
        /// own terminal's set by ticket; an entry without an order is passed over. Returns every
        /// terminal's set.
        /// </summary>
        public IReadOnlyCollection<ITerminalOrders> Keep(ITerminalOrders orders, bool remove = false)
        {
            if (orders.TerminalHash != null)
                _terminals[orders.TerminalHash] = orders;
            else
                foreach (var order in orders.OfType<IOrder>())
                    _terminals.AddOrUpdate(order.TerminalHash ?? string.Empty, _ => Update(null, order, remove), (_, set) => Update(set, order, remove));
            return _terminals.Values.ToList();
        }

        private static ITerminalOrders Update(ITerminalOrders set, IOrder order, bool remove)
        {
            var updated = new TerminalOrders { TerminalHash = order.TerminalHash };
            updated.AddRange(set ?? Enumerable.Empty<IOrder>());
            var index = updated.FindIndex(o => o.Ticket == order.Ticket);
            if (index >= 0)
                updated.RemoveAt(index);
            if (!remove)
                updated.Insert(index >= 0 ? index : updated.Count, order);
            return updated;
        }

        /// <summary>
        /// A receiver's order is a copy of the source order whose FirstParentTicket it carries, or
        /// whose ticket where the source order has no FirstParentTicket (0).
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
                    var parent = order.FirstParentTicket != 0 ? order.FirstParentTicket : order.Ticket;
                    row.ReceiverOrders = copies.Where(c => c.Order.FirstParentTicket == parent).Select(c =>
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
