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
            // The two hotkeys, each with its assign button, the hotkey mode and centre-on-disable.
            InitializeComponent();
        }
    }
}
