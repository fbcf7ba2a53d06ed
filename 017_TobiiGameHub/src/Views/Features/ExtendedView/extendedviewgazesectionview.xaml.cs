using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    /// <summary>
    /// Interaction logic for ExtendedViewGazeSectionView.xaml
    /// </summary>
    public partial class ExtendedViewGazeSectionView : UserControl
    {
        public ExtendedViewGazeSectionView()
        {
            // The single named content control GazeLimitsSection is the only slot this section
            // hosts.
            InitializeComponent();
        }
    }
}
