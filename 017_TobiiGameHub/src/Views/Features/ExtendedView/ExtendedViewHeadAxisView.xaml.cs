/*
 * Declares an attached Mode property that defaults to Rotation and inherits down the visual tree,
 * so a value set on an ancestor is read by every descendant that does not set its own. The
 * template selector reads it from its container to choose between the rotation and position
 * layouts.
 */
using System.Windows;
using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewHeadAxisView.xaml
    /// </summary>
    public partial class ExtendedViewHeadAxisView : UserControl
    {
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.RegisterAttached(
                "Mode",
                typeof(HeadAxisMode),
                typeof(ExtendedViewHeadAxisView),
                new FrameworkPropertyMetadata(HeadAxisMode.Rotation, FrameworkPropertyMetadataOptions.Inherits)
            );
        public static HeadAxisMode GetMode(DependencyObject obj) { return (HeadAxisMode)obj.GetValue(ModeProperty); }
        public static void SetMode(DependencyObject obj, HeadAxisMode value) { obj.SetValue(ModeProperty, value); }

        public ExtendedViewHeadAxisView()
        {
            InitializeComponent();
        }
    }
}
