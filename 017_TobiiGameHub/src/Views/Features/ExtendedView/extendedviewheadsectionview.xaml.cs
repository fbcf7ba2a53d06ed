using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewHeadSectionView.xaml
    /// </summary>
    public partial class ExtendedViewHeadSectionView : UserControl
    {
        public ExtendedViewHeadSectionView()
        {
            // Rotation is stacked above position.
            InitializeComponent();
        }
    }
}
