/*
 * Tests trade copying on in-memory cTrader accounts. The receiver test runs hand-built received
 * tasks through ReceiverPipeline and sends them, then checks that the position opens, changes and
 * closes. It also checks the symbol, margin and lot-sum filters. The source test places orders
 * through the server's hooks and handles SendTaskEvent the way the view model does: pipeline, one
 * clone per receiver, lot multiplier, task file. It then reads the written files field by field.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CTrader.Lib.v2;
using CTrader.Lib.v2.Interaction.Receiver;
using CTrader.Lib.v2.Interaction.Source;
using CTrader.Lib.v2.Pipelines;
using CTrader.Lib.v2.Pipelines.Receiver;
using CTrader.Lib.v2.Pipelines.Source;
using CTrader.Lib.v2.Tasks.File;
using WelroTor.Lib.Data;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using Xunit;

namespace WelroTor.Tests.CTrader
{
    public class CopyingTests
    {
        /// <summary>
        /// A received task as TaskFileReader hands it on (its parsing constructor needs the WPF
        /// dispatcher, so the fields are set here).
        /// </summary>
        private static ReceiverTaskFileModel Received(string operation, string symbol, double lots, double sl = 0, double tp = 0)
        {
            var task = new ReceiverTaskFileModel(string.Empty)
            {
                Ticket = "101", Operation = operation, SymbolName = symbol, Price = 1.0851, StopLoss = sl, TakeProfit = tp,
                Volume = lots, PreviousVolume = lots, OpenTimeSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                Comment = "copy", AccountNumber = 1, Leverage = 100, SourceTerminal = "source", CtFlags = CtFlags.IS_MARKET_BASE
            };
            // Called once all fields are set, as the source handler also does before its pipeline
            // runs.
            task.Update();
            return task;
        }

        [Fact]
        public async Task ReceiverOpensModifiesAndClosesThePositionOfATaskThatPassesItsPipeline()
        {
            // The started account exposes the interactor, the client whose Server hooks act as the
            // trader, and the Hash that later appears in the task files.
            var account = await CtAccount<ReceiverInteractor>.Start(s => new ReceiverInteractor(s));
            var receiver = account.Interactor;
            var positions = receiver.Session.Account.Positions;
            // Keeping SL/TP for market orders lets the BUY below carry 1.08 and 1.095 onto the
            // position.
            var data = new CtReceiverData { NameInScheme = "receiver", Ignore_SL_TP_ForMarketOrders = false };
            data.DisallowedSymbols.Add("GBPUSD");

            // The pipeline must pass before sending, so a filter that wrongly rejects fails the
            // test instead of silently sending nothing.
            async Task Send(ReceiverTaskFileModel task)
            {
                Assert.True(new ReceiverPipeline(task, data, receiver).Execute());
                await receiver.SendOrder(task);
            }

            await Send(Received("BUY", "EURUSD", 0.2, 1.08, 1.095));
            await Ct.Until(() => positions.Any(p => p.Label == "101"));
            var position = positions.Single(p => p.Label == "101");
            // Protocol volumes are in cents: 0.2 lot is 20,000 units, and 20,000 × 100 gives
            // 2,000,000.
            Assert.Equal((2000000L, ProtoOATradeSide.Buy, 1.08, 1.095), (position.Volume, position.TradeSide, position.StopLossInPrice, position.TakeProfitInPrice));

            await Send(Received("MODIFY", "EURUSD", 0.2, 1.082, 1.09));
            await Ct.Until(() => position.StopLossInPrice == 1.082 && position.TakeProfitInPrice == 1.09);

            // The DELETE reuses ticket 101, which is the label of the opened position, so that
            // position is closed.
            await Send(Received("DELETE", "EURUSD", 0.2));
            await Ct.Until(() => positions.All(p => p.Label != "101"));

            // Filtered: a disallowed symbol, and a lot whose margin (20 lots at 1:100, about
            // 20,000) is above the free margin of about 9,900; 5 lots fit.
            Assert.False(new ReceiverPipeline(Received("BUY", "GBPUSD", 0.1), data, receiver).Execute());
            Assert.False(new ReceiverPipeline(Received("BUY", "EURUSD", 20), data, receiver).Execute());
            Assert.True(new ReceiverPipeline(Received("BUY", "EURUSD", 5), data, receiver).Execute());
            Assert.Single(positions);

            // With pending orders counted, a pending order's new volume replaces its old one in
            // the lot sum: 0.1 + 0.3 - 0.3 + 0.5 is within 0.7, so 0.5 is kept.
            await account.Client.Server.PlaceOrder(new ProtoOANewOrderReq { SymbolId = 1, OrderType = ProtoOAOrderType.Limit, TradeSide = ProtoOATradeSide.Buy, Volume = 3000000, LimitPrice = 1.07, Label = "201" });
            await Ct.Until(() => receiver.Session.Account.PendingOrders.Any(o => o.Label == "201"));
            (data.MaxLotSum, data.ConsiderPendingInMaxLotSum) = (0.7m, true);
            var modify = Received("MODIFY", "EURUSD", 0.5);
            (modify.Ticket, modify.CtFlags) = ("201", CtFlags.IS_PENDING_BASE);
            // Passing leaves the volume at 0.5; a cut or rejection would show here.
            Assert.True(new LotSize_ReceiverPostFilter(modify, data, receiver).Handle());
            Assert.Equal(0.5, modify.Volume);
            receiver.Stop();
        }

        [Fact]
        public async Task SourcePositionBecomesATaskFileForEachReceiver()
        {
            var account = await CtAccount<SourceInteractor>.Start(s => new SourceInteractor(s));
            var source = account.Interactor;
            var receivers = new[] { new CtReceiverData { NameInScheme = "r1" }, new CtReceiverData { NameInScheme = "r2" } };
            var data = new CtSourceData { NameInScheme = "source" };
            // The first receiver doubles the lot, so 0.3 becomes 0.600 in its file while the
            // second keeps 0.300.
            data.Receivers.Add(new ReceiverInfo { Guid = receivers[0].Guid, ReceiverLotMultiplier = 2 });
            data.Receivers.Add(new ReceiverInfo { Guid = receivers[1].Guid });

            // What CtSourceViewModel.OnSendTask does with each task; the first two fail.
            var calls = 0;
            // Throwing in the first two calls shows that a failing handler does not stop later
            // order or position updates from arriving.
            source.SendTaskEvent += task =>
            {
                // The count rises before the throw, so waiting for calls == 1 still sees the
                // failed call.
                if (++calls <= 2)
                    throw new IOException("The task folder is not writable.");
                task.Update();
                if (!new SourcePipeline(task, data, source).Execute())
                    return;

                foreach (var receiver in receivers)
                {
                    // Each receiver gets its own clone, so one receiver's multiplier does not
                    // change the other's volume.
                    var newTask = task.Clone();
                    LotMultiplier_SourceModify.Execute(newTask, data, receiver.Guid);
                    TaskFileWriter.WriteTask(newTask, receiver.TerminalHash, receiver.NameInScheme);
                }
            };

            // A failed pending order (order 2) and a failed position (order 3) stop neither the
            // order updates nor the position updates that come after them.
            await account.Client.Server.PlaceOrder(new ProtoOANewOrderReq { SymbolId = 2, OrderType = ProtoOAOrderType.Limit, TradeSide = ProtoOATradeSide.Buy, Volume = 100000, LimitPrice = 1.2 });
            await Ct.Until(() => calls == 1);
            await account.Client.Server.PlaceOrder(new ProtoOANewOrderReq { SymbolId = 2, OrderType = ProtoOAOrderType.Market, TradeSide = ProtoOATradeSide.Sell, Volume = 100000 });
            await Ct.Until(() => calls == 2);
            await account.Client.Server.PlaceOrder(new ProtoOANewOrderReq { SymbolId = 2, OrderType = ProtoOAOrderType.Market, TradeSide = ProtoOATradeSide.Sell, Volume = 3000000, Comment = "manual" });

            var folders = receivers.Select(r => r.TerminalHash.GetTasksFolder()).ToArray();
            // Only the third order writes files, because the first two calls threw before reaching
            // the writer.
            await Ct.Until(() => folders.All(f => Directory.Exists(f) && Directory.GetFiles(f, "*.dat").Length == 1));
            // Task files hold ';'-separated fields, which the asserts below pick out by index.
            var bodies = folders.Select(f => File.ReadAllText(Directory.GetFiles(f, "*.dat").Single()).Split(';')).ToArray();

            // Order 6 opened position 7: sold 0.3 lot at the bid.
            Assert.Equal(new[] { "6", "SELL", "GBPUSD", "1.27000" }, bodies[0].Take(4));
            Assert.Equal(("0.600", "0.600", "0.300"), (bodies[0][6], bodies[0][9], bodies[1][6]));
            Assert.Equal(("manual", "7000001", "PositionId:7&CtFlags:1&", "100", "ct-" + account.Hash), (bodies[0][8], bodies[0][12], bodies[0][16], bodies[0][17], bodies[0][18]));

            // Cancelling order 2 yields one more task per receiver, so each folder ends with two
            // files.
            await account.Client.SendMessage(new ProtoOACancelOrderReq { CtidTraderAccountId = 2000001, OrderId = 2 }, ProtoOAPayloadType.ProtoOaCancelOrderReq);
            await Ct.Until(() => folders.All(f => Directory.GetFiles(f, "*.dat").Length == 2));
            source.Stop();
        }
    }
}
