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
            // The position switches, then the X, Y and Z axis slots as tabs in that order.
            InitializeComponent();
        }
    }
}
