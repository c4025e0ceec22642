/*
 * Backs the copying-settings radios of the builder's main page. Init lists the other terminals on
 * the built terminal's platform and preselects the first. The page's TrySaveConfig calls Check
 * before any ApplySettings. Check fails only when copying from another account is chosen with no
 * terminal picked. ApplySettings then applies a template built from the picked terminal's name and
 * expert data, and the other choices write nothing here.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Dependency.Terminal;
using WelroTor.Lib.Services.Configs.SettingsTemplate;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main.Services;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Builder.Pages.Main.Controls.TemplateSupport
{
    /// <summary>
    /// The copying-settings choice of the builder's main page: default copying, custom settings
    /// (the builder then opens the settings window), or the settings of another terminal of the
    /// same role.
    /// </summary>
    public class TemplateSupportService : BuilderPageMainService
    {
        private PageMainRadioButton _selectedRadioButton;
        private ITerminalViewModel _selectedTerminal;

        public List<ITerminalViewModel> Terminals { get; private set; } = new List<ITerminalViewModel>();

        public PageMainRadioButton SelectedRadioButton
        {
            get => _selectedRadioButton;
            set => Set(ref _selectedRadioButton, value);
        }

        public ITerminalViewModel SelectedTerminal
        {
            get => _selectedTerminal;
            set => Set(ref _selectedTerminal, value);
        }

        public override void Init(TerminalViewModel terminal)
        {
            base.Init(terminal);
            // The terminal itself is left out, so with no other terminal on that platform the list
            // is empty and SelectedTerminal is null.
            Terminals = terminal.GetAllTypeTerminals().Where(t => t != terminal && t.Platform == terminal.Platform).ToList();
            SelectedTerminal = Terminals.FirstOrDefault();
            // Terminals has a private setter that raises nothing, so the view is told of the new
            // list here.
            OnPropertyChanged(nameof(Terminals));
        }

        public override bool Check() =>
            SelectedRadioButton != PageMainRadioButton.LoadFromAnotherAccount || SelectedTerminal != null;

        public override void ApplySettings()
        {
            if (SelectedRadioButton == PageMainRadioButton.LoadFromAnotherAccount)
                Terminal.ApplyTemplate(new SettingsTemplateConfig(SelectedTerminal.Name, SelectedTerminal.ExpertData));
        }
    }
}
