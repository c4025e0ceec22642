using System;
using System.Linq;
using Common.Dependency;
using Common.Dependency.Orders;
using Common.Dependency.Schema;
using WelroTor.Lib.Copier2Common;
using WelroTor.Lib.Copier2Common.OrdersManagement;
using WelroTor.Lib.Data;

namespace MetaTrader.Lib.Services.Orders
{
    /// <summary>
    /// Hands each message the MetaTrader experts post on by its operation: open and history orders
    /// to the order grids, a status to the terminal whose hash or Guid it names, and "open
    /// settings" to the scheme.
    /// </summary>
    public class MtOrdersService : IObserver<MsgFromMt>
    {
        private readonly IMtConnect _mtConnect;

        public MtOrdersService(IMtConnect mtConnect)
        {
            _mtConnect = mtConnect;
        }

        /// <summary>
        /// Starts taking the messages; disposing the result stops it.
        /// </summary>
        public IDisposable Start() => _mtConnect.Subscribe(this);

        public void OnNext(MsgFromMt msg)
        {
            switch (msg.Operation)
            {
                case MtOperation.UpdateOpenOrders:
                    Host.GetService<IOpenOrdersViewModel>().SaveOrders(GetTerminalOrders(msg));
                    break;
                case MtOperation.UpdateHistoryOrders:
                    Host.GetService<IHistoryOrdersViewModel>().SaveOrders(GetTerminalOrders(msg));
                    break;
                case MtOperation.SetStatus:
                    Host.GetService<ISchemaViewModel>().GetAllTerminals()
                        .FirstOrDefault(t => string.Equals(t.ExpertData.TerminalHash, msg.Hash, StringComparison.OrdinalIgnoreCase)
                                             || t.ExpertData.Guid.ToString().Equals(msg.Guid, StringComparison.OrdinalIgnoreCase))
                        ?.SetStatus(msg.Status);
                    break;
                case MtOperation.OpenSettings:
                    OpenSettings(msg.Guid);
                    break;
            }
        }

        /// <summary>
        /// The settings window opens on the UI thread; the messages come on the listener's.
        /// </summary>
        private static void OpenSettings(string guid) =>
            Host.Dispatcher.InvokeAsync(() => Host.GetService<ISchemaViewModel>().ShowSettingsTerminal(guid));

        private static ITerminalOrders GetTerminalOrders(MsgFromMt msg)
        {
            var orders = new TerminalOrders { TerminalHash = msg.Hash };
            msg.Orders?.ForEach(orders.Add);
            return orders;
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
