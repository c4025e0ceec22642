/*
 * Adapts a PathsBoxService to the builder page's service base class. Each override forwards to the
 * wrapped service, so all three calls share that service's terminal and selected path.
 */
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Services;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.PathsBox.Services
{
    /// <summary>
    /// Exposes the service through the builder page's service interface, forwarding each call
    /// unchanged.
    /// </summary>
    public class PathsBoxServiceWrapperForBuilder : BuilderPageMainService
    {
        private readonly PathsBoxService _innerService;

        public PathsBoxServiceWrapperForBuilder(PathsBoxService innerService)
        {
            _innerService = innerService;
        }

        public override void Init(TerminalViewModel terminal)
        {
            _innerService.Init(terminal);
        }

        public override bool Check()
        {
            // Called without an argument, so the check runs on the path the service last stored
            // from a selection.
            return _innerService.Check();
        }

        public override void ApplySettings()
        {
            _innerService.ApplySettings();
        }
    }
}
