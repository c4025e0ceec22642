/*
 * One checker for a terminal problem, with type, status, rank, name and message. It raises
 * StatusChanged with the new status, can run checks on a timer paced by TimerStep, and tries a fix
 * asynchronously, returning a bool.
 */
using Common.Primitives.Enums;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Dependency.MtProblems
{
    public interface IProblemManager : IDisposable
    {
        int TimerStep { get; }

        bool IsEnabled { get; set; }

        bool IsAutoFix { get; set; }

        bool Fixing { get; set; }

        bool ShouldRestart { get; }

        ProblemManagerType Type { get; set; }

        StatusType Status { get; set; }

        int Rank { get; set; }

        string Name { get; set; }

        string Message { get; set; }

        event Action<StatusType> StatusChanged;

        void ChangeLanguage();

        /// <summary>
        /// The token defaults to none, so a caller that needs to cancel a fix must pass its own.
        /// </summary>
        Task<bool> FixProblemAsync(CancellationToken ct = default);

        void StartCheckingByTime();

        void StopCheckingByTime();
    }
}
