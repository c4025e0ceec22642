/*
 * Code-behind for the panel showing one problem manager: builds the XAML tree, then binds it to
 * the given view model, which Context reads back.
 */
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers.Controls.ProblemManagerPanel
{
    public partial class ProblemManagerPanel
    {
        public ProblemManagerPanelViewModel Context => DataContext as ProblemManagerPanelViewModel;

        public ProblemManagerPanel(ProblemManagerPanelViewModel context)
        {
            InitializeComponent();
            DataContext = context;
        }
    }
}
