/*
 * Order grid row that additionally stores an integer SourceOrderID.
 */
using WelroTor.Lib.Data.Orders;

namespace WelroTor.Lib.Copier2Common.OrdersManagement
{
    public class ReceiverGridOrder : GridOrderBase
    {
        public int SourceOrderID { get; set; }
    }
}
