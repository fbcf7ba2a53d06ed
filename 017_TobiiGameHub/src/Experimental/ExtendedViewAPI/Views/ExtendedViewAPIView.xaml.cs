/*
 * Code-behind for the extended view API user control; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Tobii.GameHub.Experimental.ExtendedViewAPI.Views
{
    public partial class ExtendedViewAPIView : UserControl
    {
        public ExtendedViewAPIView()
        {
            InitializeComponent();
        }
    }
}
