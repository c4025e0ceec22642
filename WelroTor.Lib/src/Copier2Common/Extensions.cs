/*
 * Extension helpers: GetAllOrders flattens several terminal order lists into one new list, and
 * Deconstruct lets a KeyValuePair be unpacked into key and value.
 */
using Common.Dependency.Orders;
using WelroTor.Lib.Copier2Common.OrdersManagement;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;

namespace WelroTor.Lib.Copier2Common
{
    public static class Extensions
    {
        public static List<IOrder> GetAllOrders(this List<ITerminalOrders> terminals)
        {
            List<IOrder> allOrders = new List<IOrder>();
            // Terminals with no orders are skipped; the result keeps the input order, terminal by
            // terminal.
            terminals.Where(t => t.Count > 0).ForEach(terminal => allOrders.AddRange(terminal));
            return allOrders;
        }

        public static void Deconstruct<T1, T2>(this KeyValuePair<T1, T2> tuple, out T1 key, out T2 value)
        {
            key = tuple.Key;
            value = tuple.Value;
        }
    }
}
