using System.Windows.Controls;

namespace MetaTrader.Lib.UI.Controls.Terminal.FixButton
{
    /// <summary>
    /// The fix button of a MetaTrader terminal's notification panel; it shows while the terminal's
    /// view model (the inherited DataContext) has a problem to fix, and runs its fix command.
    /// </summary>
    public partial class FixButton : UserControl
    {
        public FixButton() => InitializeComponent();
    }
}
