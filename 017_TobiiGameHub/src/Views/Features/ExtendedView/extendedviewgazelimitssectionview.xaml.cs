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
            // InitializeComponent loads the markup; the gaze limits control is empty and exposes
            // no named parts.
            InitializeComponent();
        }
    }
}
