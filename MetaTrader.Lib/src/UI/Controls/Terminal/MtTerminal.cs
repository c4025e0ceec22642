/*
 * WPF terminal control for MetaTrader. It takes its view model as data context and installs a
 * FixButton as its notification button. Context gives typed access and is null if the data context
 * is not an MtTerminalViewModel.
 */
using System.Windows;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Dependency.MtProblems;
using Common.Dependency.Settings;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using MetaTrader.Lib.Services.Problems;
using MetaTrader.Lib.Services.Problems.Settings;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;

namespace MetaTrader.Lib.UI.Controls.Terminal
{
    public class MtTerminal : WelroTor.Lib.UI.Controls.Terminal.Terminal
    {
        public MtTerminalViewModel Context => DataContext as MtTerminalViewModel;

        public MtTerminal(MtTerminalViewModel context)
        {
            DataContext = context;
            InitNotificationButton(new FixButton.FixButton());
        }
    }
}
