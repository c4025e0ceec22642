using System.Collections.Generic;
using System.Linq;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Controls.TemplateSupport;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Services;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Builder.Pages.Main
{
    /// <summary>
    /// The builder's main page: its inputs (Services) are initialised with the terminal and, on
    /// Next, checked and then written into it, as are its setting controls (the account name).
    /// </summary>
    public class BuilderPageMainViewModel : BuilderPageViewModel
    {
        public List<BuilderPageMainService> Services { get; } = new List<BuilderPageMainService>();

        public List<ISettingControl> Settings { get; } = new List<ISettingControl>();

        public bool HasAnotherTypeTerminal => Terminal?.GetAnotherTypeTerminals().Any() == true;

        /// <summary>
        /// The copying-settings choice; the default copying when the page has no such choice.
        /// </summary>
        public PageMainRadioButton SelectedRadioButton =>
            Services.OfType<TemplateSupportService>().FirstOrDefault()?.SelectedRadioButton ?? PageMainRadioButton.DefaultCopying;

        public override void Init(TerminalViewModel terminal)
        {
            base.Init(terminal);
            Services.ForEach(s => s.Init(terminal));
        }

        public override bool TrySaveConfig()
        {
            if (!Services.All(s => s.Check()) || !Settings.All(s => s.Save(Terminal)))
                return false;
            Services.ForEach(s => s.ApplySettings());
            return true;
        }
    }
}
