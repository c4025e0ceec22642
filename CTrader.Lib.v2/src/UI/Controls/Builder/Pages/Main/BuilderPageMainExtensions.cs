/*
 * Inserts a cTrader account-id box into a main builder page. It backs the box with a new
 * CtAuthorizeService and also registers that service in the page context. Pages aimed at any other
 * platform throw NotSupportedException.
 */
using System;
using Common.Primitives.Enums;
using CTrader.Lib.v2.UI.Controls.CtAccountIdBox;
using CTrader.Lib.v2.UI.Controls.CtAccountIdBox.Authorize;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main;

namespace CTrader.Lib.v2.UI.Controls.Builder.Pages.Main
{
	public static class BuilderPageMainExtensions
	{
		public static BuilderPageMain WithCtAccountIdBox(this BuilderPageMain builderPageMain)
		{
			if (builderPageMain.TargetPlatform == PlatformType.CTrader)
			{
				var ctAuthorizeService = new CtAuthorizeService();
				builderPageMain.MainPanelInsert(new CtAccountIdBox.CtAccountIdBox
				{
					DataContext = ctAuthorizeService
				});
				// The same instance as the box's DataContext, so the box and the page context
				// share one authorization service.
				builderPageMain.Context.Services.Add(ctAuthorizeService);
			}
			else
			{
				throw new NotSupportedException($"{nameof(WithCtAccountIdBox)}" +
				                                $" : {builderPageMain.TargetPlatform}");
			}

			return builderPageMain;
		}
	}
}
