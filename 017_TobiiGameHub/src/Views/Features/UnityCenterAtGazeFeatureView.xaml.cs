using System.Windows.Controls;

namespace Tobii.GameHub.Views.Features
{
    /// <summary>
    /// Center-at-gaze feature: its switch and its hotkey.
    /// </summary>
    public partial class UnityCenterAtGazeFeatureView : UserControl
    {
        public UnityCenterAtGazeFeatureView()
        {
            InitializeComponent();
        }
    }
}
