/*
 * Holds the state of one arrow between two terminals: its endpoints, whether it is waited,
 * selected or coloured, and the brushes built from that state. Assigning IsSelected is the only
 * step that rebuilds the brushes. It reads IsColored, IsWaited and both terminals' StatusExpert at
 * that moment, so those must be set first for the colours to reflect them. IsWaited switches the
 * line style between dashed and solid.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
using System.Windows;
using System.Windows.Media;
using Common.Dependency.Arrow;
using Common.Dependency.Terminal;
using Common.Primitives;
using Common.Primitives.Enums;

namespace WelroTor.Lib.UI.Controls.Schema.Arrow
{
    public class ArrowViewModel : BaseViewModel, IArrowViewModel
    {
        /// <summary>
        /// Public static fields, so changing one affects only brushes built by later Recolor calls.
        /// </summary>
        public static Color DefaultColor = Colors.DimGray;
        public static Color SelectedColor = Colors.White;
        public static Color SuccessColor = Color.FromRgb(56, 142, 60);
        public static Color WaitingColor = Color.FromRgb(30, 136, 229);
        public static Color ErrorColor = Colors.Red;

        private bool _isWaited;
        private bool _isSelected;
        private bool _isColored;
        private Brush _strokeBrush;
        private Brush _fillBrush;
        private ArrowLineType _sourceArrowLineType;
        private Point _startPoint;
        private Point _endPoint;

        public ITerminalViewModel Source { get; set; }

        public ITerminalViewModel Receiver { get; set; }

        /// <summary>
        /// Picks the brushes from four cases. Selected and coloured gives the status colours.
        /// Selected only gives white. Coloured only gives status colours split by a grey band.
        /// Neither gives grey. In the coloured cases a waited arrow uses WaitingColor at both ends.
        /// </summary>
        private void Recolor(bool isSelected = false)
        {
            if (isSelected)
            {
                if (IsColored)
                {
                    var sourceColor = IsWaited ? WaitingColor : ColorByStatus(Source.StatusExpert);
                    var receiverColor = IsWaited ? WaitingColor : ColorByStatus(Receiver.StatusExpert);
                    // When the colours differ, the else branch runs and color equals
                    // receiverColor. The 0.508 to 0.522 stops then add no visible band, so the
                    // stroke switches from the source colour to the receiver colour at 0.508.
                    var color = sourceColor == receiverColor ? sourceColor : receiverColor;
                    if (sourceColor == receiverColor)
                    {
                        FillBrush = StrokeBrush = new SolidColorBrush(color);
                    }
                    else
                    {
                        var collection = new GradientStopCollection
                        {
                            new GradientStop(sourceColor, 0),
                            new GradientStop(sourceColor, 0.508),
                            new GradientStop(color, 0.508),
                            new GradientStop(color, 0.522),
                            new GradientStop(receiverColor, 0.522),
                            new GradientStop(receiverColor, 1)
                        };
                        // The fill takes the source end's colour, while the stroke shows both
                        // ends.
                        FillBrush = new SolidColorBrush(sourceColor);
                        StrokeBrush = new LinearGradientBrush(collection, new Point(0, 0), new Point(1, 0));
                    }

                }
                else
                {
                    FillBrush = StrokeBrush = new SolidColorBrush(SelectedColor);
                }
            }
            else
            {
                if (IsColored)
                {
                    var sourceColor = IsWaited ? WaitingColor : ColorByStatus(Source.StatusExpert);
                    var receiverColor = IsWaited ? WaitingColor : ColorByStatus(Receiver.StatusExpert);
                    // Unlike the selected case, the DimGray band from 0.475 to 0.575 is drawn even
                    // when both ends share a colour. Example: Success at both ends gives green,
                    // grey, then green.
                    var collection = new GradientStopCollection
                    {
                        new GradientStop(sourceColor, 0),
                        new GradientStop(sourceColor, 0.475),
                        new GradientStop(DefaultColor, 0.475),
                        new GradientStop(DefaultColor, 0.575),
                        new GradientStop(receiverColor, 0.575),
                        new GradientStop(receiverColor, 1)
                    };
                    FillBrush = new SolidColorBrush(sourceColor);
                    StrokeBrush = new LinearGradientBrush(collection, new Point(0, 0), new Point(1, 0));
                }
                else
                {
                    FillBrush = StrokeBrush = new SolidColorBrush(DefaultColor);
                }
            }
        }

        /// <summary>
        /// Error status maps to ErrorColor, and every other status to SuccessColor.
        /// </summary>
        private Color ColorByStatus(StatusExpertType status) =>
            status == StatusExpertType.Error
                ? ErrorColor
                : SuccessColor;

        /// <summary>
        /// Changes SourceArrowLineType only when Set returns true. It does not recolour, so a
        /// waited arrow shows WaitingColor only after IsSelected is next assigned.
        /// </summary>
        public bool IsWaited
        {
            get => _isWaited;
            set
            {
                if (this.Set(ref _isWaited, value))
                    SourceArrowLineType = value
                        ? ArrowLineType.Dashed
                        : ArrowLineType.Solid;
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Recolor runs even when the value is unchanged, so assigning the same value
                // rebuilds the brushes from the current state.
                this.Set(ref _isSelected, value);
                Recolor(value);
            }
        }

        public bool IsColored
        {
            get => _isColored;
            set => this.Set(ref _isColored, value);
        }

        /// <summary>
        /// Lazily starts as a DimGray brush, so the stroke is never null before the first Recolor.
        /// </summary>
        public Brush StrokeBrush
        {
            get => _strokeBrush ??= new SolidColorBrush(DefaultColor);
            set => this.Set(ref _strokeBrush, value);
        }

        public Brush FillBrush
        {
            get => _fillBrush ??= new SolidColorBrush(DefaultColor);
            set => this.Set(ref _fillBrush, value);
        }

        public ArrowLineType SourceArrowLineType
        {
            get => _sourceArrowLineType;
            set => this.Set(ref _sourceArrowLineType, value);
        }

        public Point StartPoint
        {
            get => _startPoint;
            set => this.Set(ref _startPoint, value);
        }

        public Point EndPoint
        {
            get => _endPoint;
            set => this.Set(ref _endPoint, value);
        }
    }
}
