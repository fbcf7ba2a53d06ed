using System.Windows.Controls;

namespace Tobii.GameHub.Views.Features
{
    /// <summary>
    /// Third-person camera settings: orbit, distance, roll and head position, and a reset.
    /// </summary>
    public partial class ThirdPersonCameraFeatureView : UserControl
    {
        public ThirdPersonCameraFeatureView()
        {
            InitializeComponent();
        }
    }
}
