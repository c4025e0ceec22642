/*
 * Holds sort tag arrays for source and receiver terminals, sets sorting up through InitSorting,
 * and sorts the terminals of one role, with TerminalSortType.None as the default sort.
 */
using Common.Primitives.Enums;

namespace Common.Dependency.Sorting
{
    public interface ISortService
    {
        TerminalSortTag[] SourcesTerminalSortTagCollection { get; set; }

        TerminalSortTag[] ReceiversTerminalSortTagCollection { get; set; }

        void InitSorting();

        void TerminalsSort(RoleType roleType, TerminalSortType sortType = TerminalSortType.None);
    }
}
