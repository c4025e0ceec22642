/*
 * Checks the settings model of the four expert kinds: defaults, clones, copies between experts and
 * settings comparison, plus the text form of the symbol and magic-number lists. One loop changes
 * settings at each level of the hierarchy. It then checks that a clone is equal and keeps the
 * Guid, that a copy into a fresh default matches the settings but keeps its own Guid, and that
 * every writable flag counts in the comparison. CopyInto picks the CopyTo overload by the expert's
 * runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelroTor.Lib.Data;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;
using Xunit;

namespace WelroTor.Tests.Core
{
    public class ExpertDataTests
    {
        /// <summary>
        /// Copies through the most specific CopyTo, as the settings window does for each kind.
        /// </summary>
        private static void CopyInto(ExpertData from, ExpertData to)
        {
            // The cTrader cases come first so that those experts use their own CopyTo; the casts
            // assume that both experts are of one kind, and an expert matching no case is not
            // copied at all.
            switch (from)
            {
                case CtSourceData s: s.CopyTo((CtSourceData)to); break;
                case CtReceiverData r: r.CopyTo((CtReceiverData)to); break;
                case BaseSourceData s: s.CopyTo((BaseSourceData)to); break;
                case BaseReceiverData r: r.CopyTo((BaseReceiverData)to); break;
            }
        }

        [Fact]
        public void DefaultsCloneCopyIntoAndCompareForEachKind()
        {
            foreach (ExpertData expert in new ExpertData[] { new SourceData(), new ReceiverData(), new CtSourceData(), new CtReceiverData() })
            {
                // GetDefault gives a new expert of the same type with matching settings, yet
                // Equals still tells it apart from the original.
                var fresh = (ExpertData)expert.GetDefault();
                Assert.Equal(expert.GetType(), fresh.GetType());
                Assert.True(fresh.EqualsSettings(expert));
                Assert.False(fresh.Equals(expert));

                // Flags, numbers and lists of every level, inherited ones included.
                expert.CopyOnlyLosingTrades = !expert.CopyOnlyLosingTrades;
                expert.ShowInfoLabels = !expert.ShowInfoLabels;
                expert.StopTradingOnDrawdownValue = 5;
                expert.CopyWeekDay = "Monday;";
                if (expert is BaseSourceData source)
                {
                    source.LotMultiplier = 2;
                    source.Receivers.Add(new ReceiverInfo { Guid = Guid.NewGuid(), Name = "R1", ReceiverLotMultiplier = 3 });
                }
                if (expert is BaseReceiverData receiver)
                {
                    receiver.NumberOfTries = 3;
                    receiver.AllowedSymbols.Add("EURUSD");
                    receiver.SymbolsMapping.CopyFrom("US30 = DJI;");
                }
                if (expert is CtSourceData ctSource) ctSource.CtExpiry = 60;
                if (expert is CtReceiverData ctReceiver) ctReceiver.CtExpiry = 60;
                // Any one of the changes above must make the settings differ from the defaults.
                Assert.False(fresh.EqualsSettings(expert));

                var clone = (ExpertData)expert.Clone();
                Assert.True(clone.Equals(expert));
                Assert.Equal(expert.Guid, clone.Guid);
                // The HashSet finds the clone only if GetHashCode agrees with Equals.
                Assert.Contains(clone, new HashSet<ExpertData> { expert });

                var target = (ExpertData)expert.GetDefault();
                CopyInto(expert, target);
                Assert.True(target.EqualsSettings(expert), expert.GetType().Name);
                // The copy carries the settings but keeps the target's own Guid.
                Assert.NotEqual(expert.Guid, target.Guid);

                // Each flag that a copy carries also tells two experts apart on its own.
                foreach (var flag in expert.GetType().GetProperties().Where(p => p.PropertyType == typeof(bool) && p.CanWrite &&
                             p.Name is not (nameof(ExpertData.AutoFixProblems) or nameof(ExpertData.Is64Bit))))
                {
                    // Each writable flag, except AutoFixProblems and Is64Bit, is flipped on a
                    // clone; the flip must make the settings differ, and CopyInto must carry it
                    // across.
                    var other = (ExpertData)expert.Clone();
                    flag.SetValue(other, !(bool)flag.GetValue(other));
                    Assert.False(other.EqualsSettings(expert), flag.Name);
                    var copy = (ExpertData)expert.GetDefault();
                    CopyInto(other, copy);
                    Assert.True(copy.EqualsSettings(other), flag.Name);
                }

                // The copy shares no list with its original.
                if (expert is BaseReceiverData r1)
                {
                    ((BaseReceiverData)target).AllowedSymbols.Add("GBPUSD");
                    // If the list were shared, the original would now hold two symbols instead of
                    // one.
                    Assert.Single(r1.AllowedSymbols);
                }
            }
        }

        [Fact]
        public void SymbolListsKeepTheTextTheExpertReads()
        {
            var receiver = new ReceiverData();
            // A new receiver starts with 10 default mapping groups.
            Assert.Equal(10, receiver.SymbolsMapping.Count);

            // Loading the text replaces the default groups; a group of one name is no mapping.
            receiver.SymbolsMappingList = "XAUUSD = GOLD;US30 = DJI = Dow;EURUSD;";
            // "EURUSD;" is a single name and is dropped, while "US30 = DJI = Dow" is kept as one
            // group of three.
            Assert.Equal("XAUUSD = GOLD;US30 = DJI = Dow;", receiver.SymbolsMappingList);

            // Empty entries are skipped, and ToString writes each entry followed by ';'.
            receiver.AllowedMagicNumbers.CopyFrom("12;345;;");
            Assert.Equal(new[] { "12", "345" }, receiver.AllowedMagicNumbers);
            Assert.Equal("12;345;", receiver.AllowedMagicNumbers.ToString());
            // Copying from null leaves the list empty.
            receiver.AllowedMagicNumbers.CopyFrom(null);
            Assert.Empty(receiver.AllowedMagicNumbers);
        }
    }
}
