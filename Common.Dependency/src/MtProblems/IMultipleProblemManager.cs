/*
 * A problem manager made of others: Add puts a manager into the set it holds, and a second list,
 * CurrentProblems, is exposed beside ProblemManagers.
 */
using System.Collections.Generic;

using Common.Primitives.Enums;

namespace Common.Dependency.MtProblems
{
    public interface IMultipleProblemManager : IProblemManager
    {
        List<IProblemManager> ProblemManagers { get; }

        List<IProblemManager> CurrentProblems { get; }

        void Add(IProblemManager problemManager);
    }
}
