/*
 * Holds a settable composite problem manager and InitProblemManager to set it up.
 */
using Common.Dependency.MtProblems;

namespace Common.Dependency.Terminal
{
    public interface IMtTerminalViewModel
    {
        IMultipleProblemManager ProblemManager { get; set; }

        void InitProblemManager();
    }
}
