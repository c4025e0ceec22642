/*
 * Order grid row holding its receiver rows in a list that the constructor creates empty.
 */
using WelroTor.Lib.Data.Orders;
using System.Collections.Generic;

namespace WelroTor.Lib.Copier2Common.OrdersManagement
{
    public class SourceGridOrder : GridOrderBase
    {
        public SourceGridOrder() => ReceiverOrders = new List<ReceiverGridOrder>();

        public List<ReceiverGridOrder> ReceiverOrders { get; set; }
    }
}
