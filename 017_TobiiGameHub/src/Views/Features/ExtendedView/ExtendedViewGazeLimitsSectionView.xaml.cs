using System.Windows.Controls;

namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewGazeLimitsSectionView.xaml
    /// </summary>
    public partial class ExtendedViewGazeLimitsSectionView : UserControl
    {
        public ExtendedViewGazeLimitsSectionView()
        {
            // The yaw and pitch limits, pitch mirroring and the section's reset.
            InitializeComponent();
        }
    }
}
