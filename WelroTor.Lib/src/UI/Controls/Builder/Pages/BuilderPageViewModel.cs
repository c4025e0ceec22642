/*
 * Base for each wizard page's view model: a page starts hidden, and Init gives it the shared
 * terminal, snapshots the terminal's ExpertData and shows it. The next and previous links are set
 * by the page collection, and the empty state hooks are called by the builder when the user steps
 * back.
 */
using WelroTor.Lib.UI.Controls.Terminal;
using Common.Dependency.Data;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Builder.Pages
{
    public abstract class BuilderPageViewModel : BaseViewModel
    {
        private TerminalViewModel? _terminalProperty;
        private Visibility _visibilityProperty;

        public BuilderPage Next { get; set; }
        public BuilderPage Prev { get; set; }
        public IExpertData ExpertDataState { get; protected set; }

        public TerminalViewModel? Terminal
        {
            get => _terminalProperty;
            set => Set(ref _terminalProperty, value);
        }

        public Visibility VisibilityProperty
        {
            get => _visibilityProperty;
            set => Set(ref _visibilityProperty, value);
        }

        protected BuilderPageViewModel()
        {
            // Pages stay hidden until the builder calls Init on them.
            VisibilityProperty = Visibility.Collapsed;
        }

        /// <summary>
        /// Returning false keeps the builder on this page.
        /// </summary>
        public abstract bool TrySaveConfig();

        public virtual void Init(TerminalViewModel terminal)
        {
            Terminal = terminal;

            // The snapshot must follow the terminal assignment because SaveState reads
            // Terminal.ExpertData.
            SaveState();
            
            VisibilityProperty = Visibility.Visible;
        }

        protected virtual void SaveState()
        {
            // A clone is kept, so later edits to the terminal's data leave this snapshot as it was
            // when the page was entered.
            ExpertDataState = Terminal.ExpertData.Clone();
        }

        /// <summary>
        /// Called on the page being left when the user goes back; does nothing unless overridden.
        /// </summary>
        public virtual void DiscardState()
        {

        }

        /// <summary>
        /// Called on the page being returned to when the user goes back; does nothing unless
        /// overridden.
        /// </summary>
        public virtual void RestoreState()
        {

        }
    }
}
