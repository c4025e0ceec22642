using System.Linq;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping;
using Xunit;

namespace WelroTor.Tests.WelroTor
{
    /// <summary>
    /// The text the list editor reads a setting from and writes it back to.
    /// </summary>
    public class ListEditorTextTests
    {
        [Fact]
        public void ListsAreParsedFromTheSettingTextAndWrittenBackToIt()
        {
            var accounts = new ListViewerItemList<ListViewerItem>("1001,,1002,");
            Assert.Equal(new[] { "1001", "1002" }, accounts.Select(a => a.ToString()));
            Assert.Equal("1001,1002,", accounts.Stringify());
            Assert.Equal("1001, 1002", accounts.Join());
            Assert.Empty(new ListViewerItemList<ListViewerItem>("  "));

            // Entries that are not exactly "key:value" are skipped.
            var multipliers = new ListViewerTwoItemList("EURUSD:2;GBPUSD;:3;USDJPY:0.5;");
            Assert.Equal("EURUSD:2;USDJPY:0.5;", multipliers.Stringify());

            // Alias groups need two names at least, and a repeated group is kept once.
            var aliases = new AliasList("XAUUSD = GOLD;SILVER;XAUUSD = GOLD;EURUSD = EURUSDm = EURUSD.a;");
            Assert.Equal("XAUUSD = GOLD;EURUSD = EURUSDm = EURUSD.a;", aliases.Stringify());
            Assert.Equal(aliases.Stringify(), new AliasList(aliases.Stringify()).Stringify());
        }
    }
}
