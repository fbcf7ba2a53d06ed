using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewControlsSectionView.xaml
    /// </summary>
    public partial class ExtendedViewControlsSectionView : UserControl
    {
        public ExtendedViewControlsSectionView()
        {
            // InitializeComponent loads the markup; the control is empty and exposes no named
            // parts for binding.
            InitializeComponent();
        }
    }
}
