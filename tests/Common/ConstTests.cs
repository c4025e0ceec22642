/*
 * Checks that every member of the link, file, path and pattern enums, and each problem-manager
 * type that has a timer, has an entry in its Const table, so a lookup by any member finds a value.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.Primitives.Enums;
using Xunit;

namespace WelroTor.Tests.Common
{
    public class ConstTests
    {
        [Fact]
        public void EveryMemberResolvesInItsTable()
        {
            // The member's name is the failure message, so a failed run names the key that has no
            // entry.
            Assert.All(Enum.GetValues<ConstLink>(), l => Assert.True(Const.GetLink.ContainsKey(l), l.ToString()));
            Assert.All(Enum.GetValues<ConstFile>(), f => Assert.True(Const.GetFile.ContainsKey(f), f.ToString()));
            Assert.All(Enum.GetValues<ConstPath>(), p => Assert.True(Const.GetPath.ContainsKey(p), p.ToString()));
            Assert.All(Enum.GetValues<ConstPatterns>(), p => Assert.True(Const.GetPattern.ContainsKey(p), p.ToString()));
            // The Check* types are never listed in the problem settings, so they have no timer.
            Assert.All(Enum.GetValues<ProblemManagerType>().Where(t => t != ProblemManagerType.None && t < ProblemManagerType.CheckBrokerName),
                t => Assert.True(Const.GetDefaultTimerStep.ContainsKey(t), t.ToString()));
        }
    }
}
