/*
 * Before a terminal is added, a MetaTrader terminal gets a fresh problem manager and the base
 * preparation. The installation service then applies the scheme to its expert data, passing the
 * auto-start flag.
 */
using System.Windows;
using Common.Dependency;
using Common.Dependency.Terminal;
using WelroTor.Lib.UI.Controls.Builder;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;

namespace MetaTrader.Lib.UI.Controls.Builder
{
    public class MtBuilderViewModel : BuilderViewModel
    {
        protected override void OptionsBeforeAddTerminal()
        {
            // A terminal that is not a MetaTrader one skips every step here, the base preparation
            // included.
            if (Terminal is IMtTerminalViewModel mtTerminal)
            {
                mtTerminal.InitProblemManager();
                base.OptionsBeforeAddTerminal();
                Host.GetService<Common.Dependency.MtInstallation.IMtInstallationService>().ApplyScheme(Terminal.ExpertData, IsAutoStartAfterAdd);
            }
        }
    }
}
