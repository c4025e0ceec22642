using System.Collections.Generic;
using WelroTor.Lib.Copier2Common;
using WelroTor.Lib.Data.Orders;

namespace WelroTor.Lib.Data
{
    /// <summary>
    /// A message that a MetaTrader expert advisor posts as JSON: what it is about (Operation), the
    /// terminal it comes from (its task-folder Hash and expert Guid), and the orders or the status.
    /// </summary>
    public class MsgFromMt
    {
        public MtOperation Operation { get; set; }

        public string Hash { get; set; }

        public string Guid { get; set; }

        public string Status { get; set; }

        public List<Order> Orders { get; set; }
    }
}
