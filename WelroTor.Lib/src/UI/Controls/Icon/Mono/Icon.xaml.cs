/*
 * Shows a single-colour vector icon whose fill colour, outline colour and outline thickness follow
 * Brush, HoverBrush, Thickness and HoverThickness. A frozen Source is first coerced into an
 * editable copy, because frozen drawings cannot be recoloured. UpdateBrush then walks the drawing
 * tree and rewrites each GeometryDrawing's fill, pen brush and pen thickness in place. Property
 * changes reach UpdateBrush through PropertyChangedCallback, and MouseOver picks the hover or the
 * normal brush from IsMouseOver.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace WelroTor.Lib.UI.Controls.Icon.Mono
{
    /// <summary>
    /// Interaction logic for Icon.xaml
    /// </summary>
    public partial class Icon
    {
        /// <summary>
        /// AdjustmentSource is the coerce callback, so the stored Source can be a rebuilt copy
        /// rather than the instance that was assigned.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(DrawingImage), typeof(Icon), new PropertyMetadata(null, PropertyChangedCallback, AdjustmentSource));
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(nameof(Brush), typeof(SolidColorBrush), typeof(Icon), new PropertyMetadata(null, PropertyChangedCallback));
        public static readonly DependencyProperty HoverBrushProperty = DependencyProperty.Register(nameof(HoverBrush), typeof(SolidColorBrush), typeof(Icon), new PropertyMetadata(null, PropertyChangedCallback));
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(nameof(Thickness), typeof(double?), typeof(Icon), new PropertyMetadata(null, PropertyChangedCallback));
        public static readonly DependencyProperty HoverThicknessProperty = DependencyProperty.Register(nameof(HoverThickness), typeof(double?), typeof(Icon), new PropertyMetadata(null, PropertyChangedCallback));

        public DrawingImage Source
        {
            get => (DrawingImage)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public SolidColorBrush Brush
        {
            get => (SolidColorBrush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        public SolidColorBrush HoverBrush
        {
            get => (SolidColorBrush)GetValue(HoverBrushProperty);
            set => SetValue(HoverBrushProperty, value);
        }
        public double? Thickness
        {
            get => (double?)GetValue(ThicknessProperty);
            set => SetValue(ThicknessProperty, value);
        }
        public double? HoverThickness
        {
            get => (double?)GetValue(HoverThicknessProperty);
            set => SetValue(HoverThicknessProperty, value);
        }

        public Icon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A non-frozen image is returned unchanged, so later recolouring edits the caller's own
        /// drawing. A frozen image whose Drawing is not a DrawingGroup becomes an empty image.
        /// </summary>
        private static object AdjustmentSource(DependencyObject d, object value)
        {
            if ((value as DrawingImage) is not { IsFrozen: true })
                return value;
            var group = new DrawingGroup();
            var result = new DrawingImage { Drawing = group };
            if ((value as DrawingImage)?.Drawing is not DrawingGroup drawing)
                return result;
            // The stack top is the copy group that receives children. A nested DrawingGroup gets a
            // new group with the same Transform, which is pushed for the nested call and popped
            // after it. A false result at any level stops the whole walk.
            var groups = new Stack<DrawingGroup>();
            bool _TryParseGroup(DrawingGroup group)
            {
                foreach (var child in group.Children)
                {
                    switch (child)
                    {
                        // We want to keep the transformation for the group items so that they keep their original transformation.
                        case DrawingGroup child2:
                        {
                            var subgroup = new DrawingGroup
                            {
                                Transform = child2.Transform
                            };
                            groups.Peek().Children.Add(subgroup);
                            groups.Push(subgroup);
                            if (!_TryParseGroup(groups.Peek())) return false;
                            groups.Pop();
                            break;
                        }
                        case GeometryDrawing child2:
                        {
                            // Only the pen and the geometry are cloned, as unfrozen copies. The
                            // source fill brush is not copied, so a fill colour appears only once
                            // UpdateBrush assigns one.
                            groups.Peek().Children.Add(new GeometryDrawing
                            {
                                Pen = child2.Pen?.Clone(),
                                Geometry = child2.Geometry.Clone()
                            });
                            break;
                        }
                        default:
                        {
                            return false;
                        }
                    }
                }
                return true;
            };
            groups.Push(group);
            // Any child type other than DrawingGroup or GeometryDrawing makes the walk fail. The
            // copy is then emptied, so the icon draws nothing rather than a partial copy.
            if (!_TryParseGroup(drawing)) group.Children.Clear();
            return result;
        }

        private void UpdateBrush(SolidColorBrush brush)
        {
            if (Source?.Drawing is not DrawingGroup group) return;
            // A null brush paints transparent, which hides the shapes instead of keeping the old
            // colour.
            brush ??= new SolidColorBrush(Colors.Transparent);
            void _RecolorGroup(DrawingGroup group)
            {
                foreach (var child in group.Children)
                {
                    switch (child)
                    {
                        case DrawingGroup child2:
                        {
                            _RecolorGroup(child2);
                            break;
                        }
                        case GeometryDrawing child2:
                        {
                            if (child2.Pen is null)
                            {
                                // Fills are compared by colour, so an existing brush of the same
                                // colour is left in place.
                                if (child2.Brush is SolidColorBrush { Color: var color } && brush.Color == color) continue;
                                child2.Brush = brush;
                                continue;
                            }
                            // A frozen pen cannot be changed, so it is replaced by an unfrozen
                            // clone before its brush and thickness are set.
                            if (child2.Pen.IsFrozen) child2.Pen = child2.Pen.Clone();
                            if (child2.Pen.Brush is not SolidColorBrush { Color: var colorPen } || brush.Color != colorPen)
                                child2.Pen.Brush = brush;
                            // While hovered, the width is HoverThickness, then Thickness, then the
                            // current width; otherwise it is Thickness, then the current width.
                            // For example, Thickness 1 with HoverThickness 3 gives 3 on hover and
                            // 1 otherwise. With both null, the pen keeps its width.
                            child2.Pen.Thickness = IsMouseOver ? HoverThickness ?? Thickness ?? child2.Pen.Thickness : Thickness ?? child2.Pen.Thickness;
                            break;
                        }
                    }
                }
            }
            _RecolorGroup(group);
        }

        /// <summary>
        /// The optional parameters let this serve both as a mouse event handler and as a direct
        /// call. With no HoverBrush, hovering changes nothing, thickness included.
        /// </summary>
        private void MouseOver(object? sender = null, MouseEventArgs? e = null)
        {
            if (HoverBrush is null) return;
            UpdateBrush(IsMouseOver ? HoverBrush : Brush);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The type of the new value picks the case: a DrawingImage means Source changed, a
            // SolidColorBrush means one of the brushes changed, and a double means a thickness
            // changed. A null new value matches no case, so clearing a property leaves the drawing
            // as it is.
            if (d is not Icon icon || e.OldValue == e.NewValue) return;
            switch (e.NewValue)
            {
                case DrawingImage:
                {
                    if (icon.HoverBrush is not null)
                        icon.MouseOver();
                    else icon.UpdateBrush(icon.Brush);
                    break;
                }
                case SolidColorBrush brush:
                {
                    // HoverBrush repaints only while the pointer is over the icon, because
                    // otherwise the normal brush is the one showing.
                    if (e.Property.Name == "Brush" || (e.Property.Name == "HoverBrush" && icon.IsMouseOver))
                        icon.UpdateBrush(brush);
                    break;
                }
                case double:
                {
                    // HoverThickness repaints only while the icon is hovered and only when
                    // Thickness is also set.
                    if (e.Property.Name == "Thickness" || (e.Property.Name == "HoverThickness" && icon.Thickness is not null && icon.IsMouseOver))
                        icon.UpdateBrush(icon.Brush);
                    break;
                }
            }
        }
    }
}
