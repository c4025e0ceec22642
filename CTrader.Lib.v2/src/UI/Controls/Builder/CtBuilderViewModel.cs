/*
 * For cTrader terminals only, applies the base pre-add options and starts the terminal at once
 * when auto-start after adding is on.
 */
using Common.Dependency.Terminal;
using WelroTor.Lib.UI.Controls.Builder;

namespace CTrader.Lib.v2.UI.Controls.Builder
{
	public class CtBuilderViewModel : BuilderViewModel
	{
		protected override void OptionsBeforeAddTerminal()
		{
			if (Terminal is ICtTerminalViewModel terminal)
			{
				base.OptionsBeforeAddTerminal();
				if (IsAutoStartAfterAdd)
				{
					terminal.Start();
				}
			}
		}
	}
}
