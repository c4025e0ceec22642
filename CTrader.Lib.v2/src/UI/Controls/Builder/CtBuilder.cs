/*
 * Builds the cTrader add-terminal dialog. The constructor attaches a CtBuilderViewModel and adds a
 * main page with the account name and a cTrader account-id box. It then adds a connections page
 * and initialises the view model with the terminal. Preset later titles the modal by the
 * terminal's role.
 */
using System;
using Common.Localization;
using Common.Primitives.Enums;
using CTrader.Lib.v2.UI.Controls.Builder.Pages.Main;
using CTrader.Lib.v2.UI.Controls.Terminal;
using WelroTor.Lib.UI.Controls.Builder.Pages.Connections;
using WelroTor.Lib.UI.Windows.Modal;
using WelroTor.Lib.UI.Windows.Modal.Models;
using System.Windows.Controls;
using WelroTor.Lib.UI.Controls.Terminal;

namespace CTrader.Lib.v2.UI.Controls.Builder
{
	public class CtBuilder : WelroTor.Lib.UI.Controls.Builder.Builder, IModalControl, ILocalizationNode
	{
		public new CtBuilderViewModel? Context => DataContext as CtBuilderViewModel;

		public CtBuilder(CtTerminalViewModel terminalViewModel)
		{
			DataContext = new CtBuilderViewModel();

			AddMainPage(terminalViewModel.Platform)
				.WithAccountName()
				.WithCtAccountIdBox();

			AddConnectionsPage();

			Context!.Init(terminalViewModel);
		}

		public new class CtHeader : Header
		{
			/// <summary>
			/// Localised titles, each keyed by its member name; Preset picks one by role.
			/// </summary>
			public static LocalizationItem Source = new LocalizationItem($"New CTrader Source", nameof(Source));
			public static LocalizationItem Receiver = new LocalizationItem($"New CTrader Receiver", nameof(Receiver));
		}

		public void Preset(ModalWindow modal, UserControl control)
		{
			var ctControl = (CtBuilder)control;
			// Source and Receiver map to their headers; any other role throws
			// NotSupportedException rather than opening the modal without a title.
			modal.Title = (string)(ctControl.Context!.Terminal.Type switch
			{
				RoleType.Source => CtHeader.Source,
				RoleType.Receiver => CtHeader.Receiver,
				_ => throw new NotSupportedException($"{nameof(CtBuilder)}" +
				                                     $" : {ctControl.Context!.Terminal.Type}")
			});
		}
	}
}
