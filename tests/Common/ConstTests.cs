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
            Assert.Empty(Enum.GetValues<ConstLink>().Where(l => !Const.GetLink.ContainsKey(l)));
            Assert.Empty(Enum.GetValues<ConstFile>().Where(f => !Const.GetFile.ContainsKey(f)));
            Assert.Empty(Enum.GetValues<ConstPath>().Where(p => !Const.GetPath.ContainsKey(p)));
            Assert.Empty(Enum.GetValues<ConstPatterns>().Where(p => !Const.GetPattern.ContainsKey(p)));
            Assert.Empty(Enum.GetValues<ProblemManagerType>()
                .Where(t => t != ProblemManagerType.None && !Const.GetDefaultTimerStep.ContainsKey(t)));
        }
    }
}
