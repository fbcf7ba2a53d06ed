using System.Windows.Controls;
 
namespace Tobii.GameHub.Views.Features
{
    /// <summary>
    /// Interaction logic for UnityExtendedViewFeatureView.xaml
    /// </summary>
    public partial class UnityExtendedViewFeatureView : UserControl
    {
        public UnityExtendedViewFeatureView()
        {
            // InitializeComponent loads the markup, an empty user control with no named parts, so
            // nothing here needs to be bound.
            InitializeComponent();
        }
    }
}
