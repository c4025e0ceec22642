/*
 * Main window view model exposing the sort service, the navigation buttons keyed by NavButtonType,
 * and a trial check.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Common.Dependency.Sorting;
using Common.Primitives.Enums;

namespace Common.Dependency.Main
{
    public interface IMainWindowViewModel
    {
        ISortService SortService { get; }

        Dictionary<NavButtonType, Button> Buttons { get; set; }

        void CheckTrial();
    }
}
