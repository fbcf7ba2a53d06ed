/*
 * A WPF user control whose only code loads its layout from the paired XAML markup.
 */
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
            // Named elements from the markup stay null until this call builds them.
            InitializeComponent();
        }
    }
}
