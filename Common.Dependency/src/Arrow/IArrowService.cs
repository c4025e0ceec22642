/*
 * Holds the observable arrow list, takes the WPF Grid to work on through InitPanel, and attaches
 * to or detaches from each terminal's arrow events in matching pairs.
 */
using System.Collections.ObjectModel;

using Common.Dependency.Terminal;

using System.Windows.Controls;

namespace Common.Dependency.Arrow
{
    public interface IArrowService
    {
        ObservableCollection<IArrowViewModel> ArrowList { get; set; }

        void InitPanel(Grid panel);

        void AttachEvents(IArrowEventSupport terminal);

        void DetachEvents(IArrowEventSupport terminal);

        void DisableAll();

        /// <summary>
        /// The flag defaults to false here, while ITerminalViewModel.RedrawArrow defaults the same
        /// flag to true.
        /// </summary>
        void RedrawArrow(bool isNotRemoveWaitArrow = false);

        void ColoredArrow(ITerminalViewModel terminalViewModel);
    }
}
