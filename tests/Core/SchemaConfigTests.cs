/*
 * Writes a scheme file, edits it one expert at a time, and reads it back to check the names, kept
 * order, equality and concrete types, that Remove drops an expert, and that Remove with no file on
 * disk writes out the instance's own loaded list minus that expert.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Dependency.Data;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Services.Configs.Schema;
using Xunit;

namespace WelroTor.Tests.Core
{
    public class SchemaConfigTests
    {
        [Fact]
        public void SaveEditRemoveAndLoadBack()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "SchemeConfig.xml");
            var source = new SourceData { NameInScheme = "Source 1", MtPath = @"C:\MT4" };
            var receiver = new ReceiverData { NameInScheme = "Receiver 1" };
            var ctReceiver = new CtReceiverData { NameInScheme = "cTrader 1" };

            // The list form writes the whole scheme at once.
            new SchemaConfig().Serialize(new List<IExpertData> { source, receiver }, file);

            // Edit one in place and add another, each through the single-expert form.
            receiver.NameInScheme = "Receiver renamed";
            receiver.AllowedSymbols.Add("EURUSD");
            var writer = new SchemaConfig();
            // Default mode with an expert already in the file replaces it, matched by Guid, since
            // the renamed receiver loads back once.
            writer.Serialize(receiver, filePath: file);
            // AddOrUpdate with a Guid not yet in the file adds the cTrader receiver.
            writer.Serialize(ctReceiver, SchemaSerializeMode.AddOrUpdate, file);

            var loaded = new SchemaConfig();
            Assert.True(loaded.Deserialize(file));
            // The expert added last loads first, and the other two keep their order.
            Assert.Equal(new[] { "cTrader 1", "Source 1", "Receiver renamed" }, loaded.IExpertDataCollection.Select(e => e.NameInScheme));
            // Equals holds after the round trip, allowed symbols included.
            Assert.True(loaded.IExpertDataCollection.Single(e => e.Guid == receiver.Guid).Equals(receiver));
            // The loaded expert keeps its concrete type, not just IExpertData.
            Assert.IsType<SourceData>(loaded.IExpertDataCollection.Single(e => e.Guid == source.Guid));

            writer.Serialize(source, SchemaSerializeMode.Remove, file);
            Assert.True(loaded.Deserialize(file));
            Assert.DoesNotContain(loaded.IExpertDataCollection, e => e.Guid == source.Guid);
            Assert.Equal(2, loaded.IExpertDataCollection.Count);

            // With no file, Remove writes the working copy without the removed expert.
            File.Delete(file);
            // The working copy is what loaded read last: the renamed receiver and the cTrader
            // receiver, so only the receiver remains.
            loaded.Serialize(ctReceiver, SchemaSerializeMode.Remove, file);
            Assert.True(loaded.Deserialize(file));
            Assert.Equal(new[] { receiver.Guid }, loaded.IExpertDataCollection.Select(e => e.Guid));
        }
    }
}
