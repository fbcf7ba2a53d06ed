using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewHeadRotationSectionView.xaml
    /// </summary>
    public partial class ExtendedViewHeadRotationSectionView : UserControl
    {
        public ExtendedViewHeadRotationSectionView()
        {
            // The yaw, pitch and roll slots are tabs in that order.
            InitializeComponent();
        }
    }
}
