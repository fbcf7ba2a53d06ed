using System.Windows.Controls;

namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewHeadPositionSectionView.xaml
    /// </summary>
    public partial class ExtendedViewHeadPositionSectionView : UserControl
    {
        public ExtendedViewHeadPositionSectionView()
        {
            // The X, Y and Z axis slots are stacked in that order.
            InitializeComponent();
        }
    }
}
