/*
 * A plain record for one terminal choice: display name, folder path, bitness flag and trading
 * platform.
 */
using Common.Primitives.Enums;

namespace WelroTor.Lib.UI.Controls.PathsBox.Models
{
    public class TerminalPathModel
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool Is64Bit { get; set; }
        public TradingPlatform TradingPlatform { get; set; }
    }
}
