/*
 * Saves settings templates to a temp folder and checks listing, lookup by platform and expert
 * type, and deletion by name.
 */
using System.IO;
using System.Linq;
using Common.Constants;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Services.Configs.SettingsTemplate;
using Xunit;

namespace WelroTor.Tests.Core
{
    public class SettingsTemplateServiceTests
    {
        [Fact]
        public void SaveListFilterAndDelete()
        {
            // Templates go to a fresh temp folder, so only the three saved below are listed.
            Const.GetPath[ConstPath.Templates] = Directory.CreateTempSubdirectory().FullName;
            var service = new SettingsTemplateService();

            var mt5Source = new SourceData { TradingPlatform = TradingPlatform.Mt5Terminal, NameInScheme = "Mine", LotMultiplier = 2 };
            // The stored copy has its Guid and scheme name cleared, while settings such as the lot
            // multiplier stay.
            var template = service.Save("Double", mt5Source);
            Assert.Equal(System.Guid.Empty, template.IExpertData.Guid);
            Assert.Equal(string.Empty, template.IExpertData.NameInScheme);
            service.Save("Receiver", new ReceiverData { TradingPlatform = TradingPlatform.Mt4Terminal });
            service.Save("Ct", new CtSourceData());

            Assert.Equal(3, service.GetAllTemplate().Count);
            // MetaTrader 4 and 5 share templates; cTrader keeps its own.
            var forMt4 = service.GetTemplateByType(TradingPlatform.Mt4Terminal, EaType.MtSource);
            // A template saved from an MT5 source is found for MT4, and only the source template
            // matches the MtSource type.
            Assert.Equal("Double", Assert.Single(forMt4).Name);
            Assert.Equal(2, ((SourceData)forMt4[0].IExpertData).LotMultiplier);
            Assert.Equal("Ct", Assert.Single(service.GetTemplateByType(TradingPlatform.CTrader, EaType.CtSource)).Name);
            // Neither MetaTrader template is found for cTrader.
            Assert.Empty(service.GetTemplateByType(TradingPlatform.CTrader, EaType.MtSource));

            // Deletion needs the name, platform and type the template was saved with.
            service.DeleteTemplateFile("Double", TradingPlatform.Mt5Terminal, EaType.MtSource);
            Assert.Equal(new[] { "Ct", "Receiver" }, service.GetAllTemplate().Select(t => t.Name).OrderBy(n => n));
        }
    }
}
