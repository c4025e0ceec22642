namespace WelroTor.Lib.UI.Controls.Builder.Pages.Connections
{
    /// <summary>
    /// The builder's connections page: the switches to the terminals of the other role (the
    /// terminal's ConnectionList). They wait to be applied; leaving the page back sets them as
    /// saved again.
    /// </summary>
    public class BuilderPageConnectionsViewModel : BuilderPageViewModel
    {
        public override bool TrySaveConfig() => true;

        public override void DiscardState() => Terminal.RefreshConnectedTerminals();
    }
}
