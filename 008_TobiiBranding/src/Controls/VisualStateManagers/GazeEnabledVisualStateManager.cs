using System.Windows;

namespace Tobii.Branding.Controls.VisualStateManagers
{
    /// <summary>
    /// Custom visual state manager a template sets on a control to name its gaze-over states;
    /// ControlState.IsGazeOver switches between them.
    /// </summary>
    public class GazeEnabledVisualStateManager : VisualStateManager
    {
        public string GazeOverStateName { get; set; } = "GazeOver";

        public string NotGazeOverStateName { get; set; } = "NotGazeOver";
    }
}
