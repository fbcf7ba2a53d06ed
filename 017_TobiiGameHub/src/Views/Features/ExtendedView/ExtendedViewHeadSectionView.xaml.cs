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
            // The head switches, then rotation stacked above position.
            InitializeComponent();
        }
    }
}
