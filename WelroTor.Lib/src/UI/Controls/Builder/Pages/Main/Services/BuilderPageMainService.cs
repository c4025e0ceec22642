using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.Builder.Pages.Main.Services
{
    /// <summary>
    /// One input of the builder's main page: it gets the terminal, checks its input and writes it
    /// into the terminal.
    /// </summary>
    public abstract class BuilderPageMainService : BaseViewModel
    {
        public TerminalViewModel Terminal { get; private set; }

        public virtual void Init(TerminalViewModel terminal) => Terminal = terminal;

        public virtual bool Check() => true;

        public virtual void ApplySettings()
        {
        }
    }
}
