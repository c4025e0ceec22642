/*
 * Shows a multi-colour vector icon in which each top-level GeometryDrawing takes its colour from
 * the same index of Brushes, or of HoverBrushes while the pointer is over it. A frozen Source is
 * coerced into a flat, editable copy. PropertyChangedCallback and MouseOver route changes into
 * UpdateBrush, which recolours that copy in place. Pen thickness is never changed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace WelroTor.Lib.UI.Controls.Icon.Multi
{
    /// <summary>
    /// Interaction logic for PiedIcon.xaml
    /// </summary>
    public partial class PiedIcon
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(DrawingImage), typeof(PiedIcon), new PropertyMetadata(null, PropertyChangedCallback, AdjustmentSource));
        public static readonly DependencyProperty BrushesProperty = DependencyProperty.Register(nameof(Brushes), typeof(SolidColorBrush[]), typeof(PiedIcon), new PropertyMetadata(null, PropertyChangedCallback));
        public static readonly DependencyProperty HoverBrushesProperty = DependencyProperty.Register(nameof(HoverBrushes), typeof(SolidColorBrush[]), typeof(PiedIcon), new PropertyMetadata(null, PropertyChangedCallback));

        public DrawingImage Source
        {
            get => (DrawingImage)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public SolidColorBrush[] Brushes
        {
            get => (SolidColorBrush[])GetValue(BrushesProperty);
            set => SetValue(BrushesProperty, value);
        }

        public SolidColorBrush[] HoverBrushes
        {
            get => (SolidColorBrush[])GetValue(HoverBrushesProperty);
            set => SetValue(HoverBrushesProperty, value);
        }

        public PiedIcon()
        {
            InitializeComponent();
        }

        private static object AdjustmentSource(DependencyObject d, object value)
        {
            if ((value as DrawingImage) is not { IsFrozen: true })
                return value;
            var group = new DrawingGroup();
            var result = new DrawingImage { Drawing = group };
            if ((value as DrawingImage)?.Drawing is not DrawingGroup drawing)
                return result;
            // Only a flat list of GeometryDrawing children is accepted. Any other child, nested
            // groups included, empties the copy so that nothing is drawn. The pen and the geometry
            // are cloned, but the fill brush is not.
            foreach (var child in drawing.Children)
            {
                if (child is not GeometryDrawing geometry)
                {
                    group.Children.Clear();
                    return result;
                }
                group.Children.Add(new GeometryDrawing
                {
                    Pen = geometry.Pen?.Clone(),
                    Geometry = geometry.Geometry.Clone()
                });
            }

            return result;
        }

        private void UpdateBrush(SolidColorBrush[] brushes)
        {
            if (Source?.Drawing is not DrawingGroup group) return;
            // A null array becomes one transparent brush per child, which keeps indexing by child
            // position in range.
            brushes ??= Enumerable.Range(0, group.Children.Count).Select(_ => new SolidColorBrush(Colors.Transparent)).ToArray();
            // Child c takes brushes[c]. With three children and Brushes {red, green, blue}, child
            // 0 gets red, child 1 green and child 2 blue. The colour goes on the fill when the
            // child has no pen, and on the pen otherwise.
            for (var c = 0; c < group.Children.Count; c++)
            {
                if (group.Children[c] is not GeometryDrawing drawing) continue;
                if (drawing.Pen is null)
                {
                    if (drawing.Brush is SolidColorBrush { Color: var color } && brushes[c].Color == color) continue;
                    drawing.Brush = brushes[c];
                    continue;
                }
                // A frozen pen is swapped for an unfrozen clone before its brush can be set. A pen
                // that already has the target colour is skipped.
                if (drawing.Pen.IsFrozen) drawing.Pen = drawing.Pen.Clone();
                if (drawing.Pen.Brush is SolidColorBrush { Color: var colorPen } && brushes[c].Color == colorPen) continue;
                drawing.Pen.Brush = brushes[c];
            }
        }

        private void MouseOver(object? sender = null, MouseEventArgs? e = null)
        {
            // Without HoverBrushes, hovering leaves the colours as they are.
            if (HoverBrushes is null) return;
            UpdateBrush(IsMouseOver ? HoverBrushes : Brushes);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only an image or a brush array matches a case, so a null new value changes nothing.
            // HoverBrushes repaints only while hovered, because otherwise the normal colours are
            // the ones showing.
            if (d is not PiedIcon icon || e.OldValue == e.NewValue) return;
            switch (e.NewValue)
            {
                case DrawingImage:
                {
                    if (icon.HoverBrushes is not null)
                        icon.MouseOver();
                    else icon.UpdateBrush(icon.Brushes);
                    break;
                }
                case SolidColorBrush[] brushes:
                {
                    if (e.Property.Name == "Brushes" || (e.Property.Name == "HoverBrushes" && icon.IsMouseOver))
                        icon.UpdateBrush(brushes);
                    break;
                }
            }
        }
    }
}
