/*
 * Keeps ArrowList, the arrow view models that link source terminals to receiver terminals, in step
 * with terminal events and the current layout. Once AttachEvents has subscribed a terminal, its
 * redraw, highlight, add and remove events edit ArrowList in place. RedrawArrow rebuilds the list
 * from each source's stored Receivers, reusing arrows that carry selection, colour or wait state
 * and recomputing their points. Points come from where the matching terminal controls sit inside
 * the Grid given to InitPanel. No arrow can be created until InitPanel has run with a panel whose
 * FindName resolves ArrowsPanel to a Grid.
 */
#pragma warning disable CS0108
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Dependency.Arrow;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;
using WelroTor.Lib.Data;
using WelroTor.Lib.Data.Expert.Source;
using MoreLinq;

namespace WelroTor.Lib.UI.Controls.Schema.Arrow
{
    public class ArrowService : IArrowService
    {
        /// <summary>
        /// Rendered terminal elements. An entry counts only if it is a UserControl whose Context's
        /// ExpertData Guid matches the terminal view model being placed.
        /// </summary>
        private readonly ObservableCollection<ITerminal> _sources;
        private readonly ObservableCollection<ITerminal> _receivers;
        /// <summary>
        /// Supplies the terminal view models by role. RedrawArrow walks the Source ones and looks
        /// up the Receiver ones by Guid.
        /// </summary>
        private readonly Func<RoleType, IEnumerable<ITerminalViewModel>> _getTerminalByType;
        /// <summary>
        /// Set once by InitPanel; later calls keep the first non-null panel. Arrow coordinates are
        /// taken relative to this panel.
        /// </summary>
        private Grid _panel;

        public ObservableCollection<IArrowViewModel> ArrowList { get; set; }

        public void InitPanel(Grid panel)
        {
            _panel ??= panel;
        }

        public ArrowService(ObservableCollection<ITerminal> sources, ObservableCollection<ITerminal> receivers, Func<RoleType, IEnumerable<ITerminalViewModel>> getTerminalByType)
        {
            _sources = sources;
            _receivers = receivers;
            _getTerminalByType = getTerminalByType;
            this.ArrowList = new ObservableCollection<IArrowViewModel>();
        }

        public void AttachEvents(IArrowEventSupport terminal)
        {
            terminal.RedrawArrowEvent += RedrawArrow;
            terminal.HighlightsArrowEvent += HighlightsArrow;
            terminal.AddArrowEvent += AddArrow;
            terminal.RemoveArrowEvent += RemoveArrow;
        }

        public void DetachEvents(IArrowEventSupport terminal)
        {
            terminal.RedrawArrowEvent -= RedrawArrow;
            terminal.HighlightsArrowEvent -= HighlightsArrow;
            terminal.AddArrowEvent -= AddArrow;
            terminal.RemoveArrowEvent -= RemoveArrow;
        }

        /// <summary>
        /// Filters by terminal. With both owner and target it removes arrows between them in either
        /// direction; with only one, every arrow touching it; with neither, every candidate.
        /// waitedArrowOnly limits the candidates to arrows whose IsWaited is true.
        /// </summary>
        private void RemoveArrow(ITerminalViewModel owner = null, ITerminalViewModel target = null, bool waitedArrowOnly = false)
        {
            // The removals run over this copy, because removing from ArrowList while enumerating
            // it would throw.
            var arrowViewModels = ArrowList.ToList();
            if (waitedArrowOnly)
            {
                arrowViewModels = ArrowList.ToList().Where(a => a.IsWaited).ToList();
            }
            if (owner != null && target != null)
            {
                arrowViewModels.Where(a => (a?.Source == owner && a?.Receiver == target) || (a?.Receiver == owner && a?.Source == target)).ForEach(a => this.ArrowList.Remove(a));
            }
            else if (owner != null)
            {
                arrowViewModels.Where(a => a?.Source == owner || a?.Receiver == owner).ForEach(a => this.ArrowList.Remove(a));
            }
            else if (target != null)
            {
                arrowViewModels.Where(a => a?.Source == target || a?.Receiver == target).ForEach(a => this.ArrowList.Remove(a));
            }
            else arrowViewModels.ForEach(a => this.ArrowList.Remove(a));
        }

        /// <summary>
        /// Each IsSelected assignment recolours that arrow through ArrowViewModel.Recolor(false).
        /// </summary>
        public void DisableAll()
        {
            this.ArrowList.ForEach(a => a.IsSelected = false);
        }

        /// <summary>
        /// Sorts the current arrows into state buckets, empties ArrowList, then walks every
        /// source's Receivers. For each link it reuses a bucketed arrow with fresh points, or else
        /// creates a plain arrow. The bucketed arrows are appended last, so arrows with state end
        /// up after the plain ones. Arrows that are neither coloured nor selected, and waited
        /// arrows when isNotRemoveWaitArrow is false, fall in no bucket and are replaced by new
        /// ones.
        /// </summary>
        public void RedrawArrow(bool isNotRemoveWaitArrow = false)
        {
            // Appends the buckets in array order, skipping null buckets.
            void _ArrowQueue(List<IArrowViewModel>[] lists)
            {
                lists.ForEach(x => x?.ForEach(y => this.ArrowList.Add(y)));
            }

            List<IArrowViewModel> _changingFill = null;
            List<IArrowViewModel> _changingWaitedFill = null;
            List<IArrowViewModel> _changingStroke = null;
            List<IArrowViewModel> _changingWaitedStroke = null;
            List<IArrowViewModel> _changingExistedStroke = null;
            List<IArrowViewModel> _waiting = null;
            List<IArrowViewModel> _waitingexisted = null;
            // Buckets are created only when something lands in them, so empty ones stay null. The
            // waited buckets are filled only when isNotRemoveWaitArrow is true. With it false, a
            // waited arrow is sorted only by its colour and selection.
            foreach (var a in ArrowList)
            {
                if (isNotRemoveWaitArrow && a.IsWaited && a.IsColored && a.IsSelected) (_changingFill ??= new List<IArrowViewModel>()).Add(a);
                else if (isNotRemoveWaitArrow && a.IsWaited && a.IsColored) (_changingWaitedFill ??= new List<IArrowViewModel>()).Add(a);
                else if (isNotRemoveWaitArrow && a.IsWaited && a.IsSelected) (_changingStroke ??= new List<IArrowViewModel>()).Add(a);
                else if (isNotRemoveWaitArrow && a.IsWaited) (_changingWaitedStroke ??= new List<IArrowViewModel>()).Add(a);
                else if (a.IsColored && a.IsSelected)
                    (_changingExistedStroke ??= new List<IArrowViewModel>()).Add(a);
                else if (a.IsColored)
                    (_waitingexisted ??= new List<IArrowViewModel>()).Add(a);
                else if (a.IsSelected)
                    (_waiting ??= new List<IArrowViewModel>()).Add(a);
            }
            // Every arrow is held either by a bucket or by nothing, so after this only the newly
            // created arrows and the buckets refill the list.
            ArrowList.Clear();
            // Materialised once so the Guid lookup below does not call the delegate again for
            // every receiver entry.
            var _receiversList = _getTerminalByType(RoleType.Receiver).ToList();
            foreach (var _source in _getTerminalByType(RoleType.Source))
            {
                if (_source.ExpertData is BaseSourceData s && s.Receivers != null)
                {
                    foreach (var _receiverInfo in s.Receivers)
                    {
                        // Receiver entries with no matching terminal view model produce no arrow.
                        var receiver = _receiversList.FirstOrDefault(r => r.ExpertData.Guid == _receiverInfo.Guid);
                        if (receiver != null)
                        {
                            // Same bucket order as the final _ArrowQueue call, so a link found in
                            // an earlier bucket stops the search.
                            var lists = new[] { _waitingexisted, isNotRemoveWaitArrow ? _changingWaitedStroke : null, isNotRemoveWaitArrow ? _changingWaitedFill : null, _waiting, _changingExistedStroke, isNotRemoveWaitArrow ? _changingStroke : null, isNotRemoveWaitArrow ? _changingFill : null };
                            // Returns true only when the arrow is in bucket l and its points could
                            // be computed. If the points fail, the search moves on to later
                            // buckets, and then to CreateArrow.
                            bool _UpdatePoints(List<IArrowViewModel> l)
                            {
                                var arrow = l?.FirstOrDefault(a => a.Source == _source && a.Receiver == receiver);
                                if (arrow == null) return false;
                                if (GetPoints(_source, receiver, out var startPoint, out var endPoint))
                                {
                                    arrow.StartPoint = startPoint;
                                    arrow.EndPoint = endPoint;
                                    return true;
                                }
                                return false;
                            }
                            // Any stops at the first bucket where _UpdatePoints succeeds. A new
                            // arrow is made only when no bucket holds this source-receiver pair
                            // with placeable terminals.
                            if (!lists.Any(_UpdatePoints))
                            {
                                var arrow = CreateArrow(_source, receiver);
                                if (arrow != null)
                                {
                                    this.ArrowList.Add(arrow);
                                }
                            }
                        }
                    }
                }
            }
            // Bucketed arrows are re-added here whether or not the loop above matched them.
            _ArrowQueue(new[] { _waitingexisted, isNotRemoveWaitArrow ? _changingWaitedStroke : null, isNotRemoveWaitArrow ? _changingWaitedFill : null, _waiting, _changingExistedStroke, isNotRemoveWaitArrow ? _changingStroke : null, isNotRemoveWaitArrow ? _changingFill : null });
        }

        /// <summary>
        /// Removes arrows with the same direction only (source to receiver, not the reverse) before
        /// adding the new one, so there is at most one such arrow.
        /// </summary>
        private void AddArrow(ITerminalViewModel source, ITerminalViewModel receiver, bool isWaited)
        {
            ArrowList.Where(
                    a => a?.Source == source && a?.Receiver == receiver
                ).ToList().ForEach(
                    a => this.ArrowList.Remove(a)
                );
            var arrow = CreateArrow(source, receiver);
            if (arrow is null)
            {
                return;
            }
            // Setting IsSelected triggers ArrowViewModel.Recolor(true) with the IsWaited value the
            // arrow has at that moment.
            arrow.IsSelected = true;
            arrow.IsWaited = isWaited;
            this.ArrowList.Add(arrow);
        }

        /// <summary>
        /// Fails with a default Point when no source controls exist, no panel is set, ArrowsPanel
        /// is not a Grid, the source has no matching UserControl, or the transform throws.
        /// </summary>
        private bool GetStartPoint(ITerminalViewModel source, out Point startPoint)
        {
            if (_sources.Count < 1 || _panel == null)
            {
                startPoint = new Point();
                return false;
            }

            if (!(_panel.FindName("ArrowsPanel") is Grid) ||
                !(_sources.FirstOrDefault(s => s.Context.ExpertData.Guid == source.ExpertData.Guid) is UserControl userControl))
            {
                startPoint = new Point();
                return false;
            }

            try
            {
                // Top edge of the control in panel coordinates. TransformToAncestor throws when
                // _panel is not an ancestor of the control, which the catch turns into failure.
                var y = userControl.TransformToAncestor(_panel).Transform(new Point(0, 0)).Y;

                // Vertical centre of the control, 10 units left of the origin. Example: a control
                // whose top is at 40 with height 30 gives (-10, 55).
                startPoint = new Point(-10, y + userControl.ActualHeight / 2);

                return true;
            }
            catch (Exception)
            {
                startPoint = new Point();
                return false;
            }
        }

        /// <summary>
        /// Same checks as GetStartPoint, except that the ArrowsPanel Grid is kept for its width.
        /// </summary>
        private bool GetEndPoint(ITerminalViewModel receiver, out Point endPoint)
        {
            if (_receivers.Count < 1 || _panel == null)
            {
                endPoint = new Point();
                return false;
            }

            if (!(_panel.FindName("ArrowsPanel") is Grid arrowsPanel) ||
                !(_receivers.FirstOrDefault(r => r.Context.ExpertData.Guid == receiver.ExpertData.Guid) is UserControl userControl))
            {
                endPoint = new Point();
                return false;
            }

            try
            {
                var y = userControl.TransformToAncestor(_panel).Transform(new Point(0, 0)).Y;

                // Vertical centre, 10 units past the ArrowsPanel width. Example: width 200, top
                // 40, height 30 gives (210, 55).
                endPoint = new Point(arrowsPanel.ActualWidth + 10, y + userControl.ActualHeight / 2);

                return true;
            }
            catch (Exception)
            {
                endPoint = new Point();
                return false;
            }
        }

        /// <summary>
        /// Succeeds only when both points resolve. On failure both out points are default, because
        /// GetEndPoint already zeroes endPoint itself.
        /// </summary>
        private bool GetPoints(ITerminalViewModel source, ITerminalViewModel receiver, out Point startPoint, out Point endPoint)
        {
            if (!GetStartPoint(source, out startPoint))
            {
                endPoint = new Point();
                return false;
            }

            if (!GetEndPoint(receiver, out endPoint))
                return false;

            return true;
        }

        /// <summary>
        /// Returns null when either terminal cannot be placed. IsSelected stays false, so the
        /// brushes keep their lazy DimGray defaults until IsSelected is assigned.
        /// </summary>
        private ArrowViewModel CreateArrow(ITerminalViewModel source, ITerminalViewModel receiver)
        {
            if (GetPoints(source, receiver, out var startPoint, out var endPoint))
                return new ArrowViewModel
                {
                    Source = source,
                    Receiver = receiver,
                    StartPoint = startPoint,
                    EndPoint = endPoint,
                    IsColored = source.IsSelected || receiver.IsSelected
                };
            return null;
        }

        /// <summary>
        /// Moves the arrows touching the terminal to the end of ArrowList, marked selected. They
        /// are coloured when the terminal is selected.
        /// </summary>
        private void HighlightsArrow(ITerminalViewModel terminalViewModel)
        {
            var list = ArrowList.Where(a => a.Source == terminalViewModel || a.Receiver == terminalViewModel).ToList();

            list.ForEach(a => this.ArrowList.Remove(a));

            // Deselects every other arrow, recolouring each one to its unselected look.
            this.ArrowList.ForEach(a => a.IsSelected = false);

            foreach (var arrowViewModel in list)
            {
                arrowViewModel.IsColored = terminalViewModel.IsSelected;
                arrowViewModel.IsSelected = true;
                this.ArrowList.Add(arrowViewModel);
            }
        }

        /// <summary>
        /// Only flips IsColored. The brushes are rebuilt the next time IsSelected is assigned,
        /// because the IsColored setter does not recolour.
        /// </summary>
        public void ColoredArrow(ITerminalViewModel terminalViewModel)
        {
            this.ArrowList.ForEach(a =>
             {
                 if (a.Source == terminalViewModel || a.Receiver == terminalViewModel) a.IsColored = terminalViewModel.IsSelected;
             });
        }
    }
}
