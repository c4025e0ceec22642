/*
 * State of one drawn arrow: the source and receiver terminal view models it joins, its waiting,
 * selected and colored flags, the stroke and fill brushes, the source line type and its two end
 * points.
 */
using Common.Dependency.Terminal;
using Common.Primitives.Enums;

using System.Windows;
using System.Windows.Media;

namespace Common.Dependency.Arrow
{
    public interface IArrowViewModel
    {
        ITerminalViewModel Source { get; set; }

        ITerminalViewModel Receiver { get; set; }

        bool IsWaited { get; set; }

        bool IsSelected { get; set; }

        bool IsColored { get; set; }

        Brush StrokeBrush { get; set; }

        Brush FillBrush { get; set; }

        ArrowLineType SourceArrowLineType { get; set; }

        Point StartPoint { get; set; }

        Point EndPoint { get; set; }
    }
}
