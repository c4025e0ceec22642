/*
 * Inserts a MetaTrader paths box into a builder main page and adds the box's builder service to
 * the page context's services.
 */
using WelroTor.Lib.UI.Controls.Builder.Pages.Main;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Services;
using Common.Primitives.Enums;
using MetaTrader.Lib.UI.Controls.PathsBox;

namespace MetaTrader.Lib.UI.Controls.Builder.Pages.Main
{
    public static class Extensions
    {
        /// <summary>
        /// Only MetaTrader pages get a paths box; any other platform throws.
        /// </summary>
        public static BuilderPageMain WithPathsBox(this BuilderPageMain mailPage)
        {
            switch (mailPage.TargetPlatform)
            {
                case PlatformType.MetaTrader:
                    var pathsBox = new WelroTor.Lib.UI.Controls.PathsBox.PathsBox(new MtPathsBoxViewModel());
                    mailPage.MainPanelInsert(pathsBox);
                    // The box is inserted into the panel first, then its service is registered, so
                    // both come from the same box instance.
                    mailPage.Context.Services.Add(pathsBox.GetServiceForBuilder());
                    break;
                default:
                    throw new System.NotSupportedException($"{nameof(WithPathsBox)} : {mailPage.TargetPlatform}");
            }
            // Returns the same page so calls can chain, as the MtBuilder constructor does.
            return mailPage;
        }
    }
}
