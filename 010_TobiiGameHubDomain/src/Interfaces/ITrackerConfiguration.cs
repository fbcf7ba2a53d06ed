/*
 * Tracker display setup and calibration actions, plus whether the needed tools are installed.
 */
namespace Tobii.GameHub.Domain.Interfaces
{
    public interface ITrackerConfiguration
    {
        bool ToolsInstalled { get; }
        void DisplaySetup();
        void NewCalibration();
        void ReCalibration();
    }
}
