/*
 * Builds the problem manager panels from saved expert data and keeps a combined "all" switcher in
 * step with them. The constructor parses the disabled, auto-fix and custom-timer settings, creates
 * one panel per manager, then creates the combined switcher from the panels' states and hides the
 * last panel's separator. Each panel's switcher calls ManagerSwitcherHandler, which recomputes the
 * combined state from every panel. Choosing on or off on the combined switcher goes through
 * AllSwitcherHandler to every panel.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Constants;
using Common.Dependency.Data;
using Common.Dependency.MtProblems;
using WelroTor.Lib.UI;
using MetaTrader.Lib;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers.Contexts;
using MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers.Controls.ProblemManagerPanel;
using MoreLinq;
namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.ProblemManagers
{
    public class ProblemManagersViewModel : BaseViewModel
    {
        private List<ProblemManagerPanelViewModel> _managerContextCollection;
        private ProblemsSwitcherViewModel _allSwitcherContext;

        public ProblemManagersViewModel(IExpertData data, IEnumerable<IProblemManager> managers)
        {
            ManagerCollection = new ObservableCollection<ProblemManagerPanel>();
            ManagerContextCollection = new List<ProblemManagerPanelViewModel>();

            var disabled = MtUtils.ParseProblemTypes(data.ProblemTypesDisabled);
            var autofix = MtUtils.ParseProblemTypes(data.ProblemTypesAutoFix);
            var customTimers = MtUtils.ParseProblemTypesCustomTimer(data.ProblemTypesCustomTimer);

            foreach (var manager in managers)
            {
                // A custom timer for this type is used if present; otherwise the default step is
                // divided by 1000 and rounded with Math.Round's round-half-to-even rule, e.g. 2500
                // gives 2.5, which rounds to 2.
                var timerStep = customTimers.FirstOrDefault(pair => pair.Item1 == manager.Type).Item2 ??
                                System.Math.Round(Const.GetDefaultTimerStep[manager.Type] / 1000d, 0);
                
                // A manager is on unless its type is in the disabled list; it auto-fixes only if
                // its type is in the auto-fix list.
                ManagerCollection.Add(new ProblemManagerPanel(new ProblemManagerPanelViewModel(
                    manager, 
                    !disabled.Contains(manager.Type), 
                    autofix.Contains(manager.Type), 
                    timerStep, 
                    ManagerSwitcherHandler)));
            }

            // Created only after the loop, since GetAllState reads the switchers of every panel.
            AllSwitcherContext = new ProblemsSwitcherViewModel(GetAllState(), AllSwitcherHandler);
            // Last() throws when managers is empty, so at least one manager is required here.
            ManagerCollection.Last().Context.SeparatorVisibility = System.Windows.Visibility.Collapsed;
        }

        public ObservableCollection<ProblemManagerPanel> ManagerCollection { get; set; }

        public List<ProblemManagerPanelViewModel> ManagerContextCollection
        {
            get => _managerContextCollection;
            set { Set(ref _managerContextCollection, value); }
        }

        /// <summary>
        /// Checks switcher states and return current "all" switcher state.
        /// </summary>
        /// <returns>If all manager just on or off; true or false. If some of them on other of the off. null</returns>
        private bool? GetAllState()
        {
            // With all panels on, isAllOn is true and the result is true; with a mix of on and
            // off, both checks fail and the result is null. An empty collection makes both checks
            // true and returns true.
            var isAllOn = ManagerCollection.All(pmp => pmp.Context.OnOffContext.IsOnChecked);
            var isAllOff = ManagerCollection.All(pmp => pmp.Context.OnOffContext.IsOffChecked);

            return (!isAllOn && !isAllOff) ? null : new bool?(isAllOn);
        }

        /// <summary>
        /// Set handler that notify about each problem manager switcher changes. Then set combine switcher state.
        /// </summary>
        private void ManagerSwitcherHandler(bool c)
        {
            // The combined state is recomputed from every panel's switcher, not from the one that
            // changed.
            var combinedState = GetAllState();

            if (combinedState.HasValue)
            {
                if (combinedState.GetValueOrDefault()) AllSwitcherContext.IsOnChecked = true;
                else AllSwitcherContext.IsOffChecked = true;
            }
            else
            {
                // A mix of on and off panels leaves the combined switcher with neither side
                // checked.
                AllSwitcherContext.IsNotChecked = true;
            }
        }

        /// <summary>
        /// Selecting event of combine switcher. Call once when you select some of them.
        /// </summary>
        /// <param name="value">New state</param>
        private void AllSwitcherHandler(bool? value)
        {
            // Null means the mixed state, which is never pushed down to the panels.
            if (value == null) return;

            ManagerCollection.ForEach(pmp => pmp.Context.OnOffContext.IsOnChecked = value.GetValueOrDefault());
        }

        public ProblemsSwitcherViewModel AllSwitcherContext
        {
            get => _allSwitcherContext;
            set { Set(ref _allSwitcherContext, value); }
        }
    }
}
