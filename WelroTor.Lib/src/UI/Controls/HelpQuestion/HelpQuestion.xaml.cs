/*
 * Shows a help-question control whose localized Text appears in a popup defined in its template.
 * The constructor forces the template to apply at once so the named Popup part can be found and
 * given a custom placement that opens it above and to the left of the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Localization;

namespace WelroTor.Lib.UI.Controls.HelpQuestion
{
    public partial class HelpQuestion
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(LocalizationItem), typeof(HelpQuestion));

        public LocalizationItem Text
        {
            get { return (LocalizationItem)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public HelpQuestion()
        {
            InitializeComponent();
            // Without applying the template here, FindName would find no template parts while
            // still inside the constructor.
            ApplyTemplate();
            var popup = (Template.FindName("Popup", this) as Popup);
            popup.CustomPopupPlacementCallback += CustomPopupPlacementCallback;
        }

        /// <summary>
        /// Offsets are relative to the target's top-left: a 200x100 popup gets (-170, -95), so its
        /// right edge overlaps the target by 30 and its bottom by 5. Both entries share that point
        /// and differ only in the axis WPF uses to shift the popup if it doesn't fit on screen.
        /// </summary>
        private CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            return new CustomPopupPlacement[]
            {
                new CustomPopupPlacement(
                    new Point((popupSize.Width * -1) + 30, (popupSize.Height * -1) + 5),
                    PopupPrimaryAxis.Vertical),
                new CustomPopupPlacement(
                    new Point((popupSize.Width * -1) + 30, (popupSize.Height * -1) + 5),
                    PopupPrimaryAxis.Horizontal)
            };
        }
    }
}
