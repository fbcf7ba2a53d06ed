/*
 * Adds a vJoy driver prerequisite to HID applications: the status is Ok when the driver detector
 * reports the driver installed, and VJoyNotInstalled otherwise, until the detector raises an
 * installed event.
 */
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.VJoyAdapter;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedHid
{
    public abstract class SupportedVJoyHidApplication : SupportedHidApplication
    {
        /// <summary>
        /// Detector whose Detected event this class subscribes to when the driver is missing.
        /// </summary>
        private IVJoyDriverInstallationDetector _driverInstallationDetector;

        protected SupportedVJoyHidApplication(IProcessEventSource processEventSource,
                                              ILegacySettingsSerializer settingsSerializer,
                                              ISettingsPersistence settingsPersistence,
                                              IUsageStatisticsRecorder usageStatisticsRecorder,
                                              IInstalledApplicationsRepository installedApplicationsRepository,
                                              IVJoyDriverInstallationDetector driverInstallationDetector,
                                              string title)
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, title)
        {
            _driverInstallationDetector = driverInstallationDetector;
        }

        /// <summary>
        /// The immediate Ok case raises no change notification, while the event path does. Each
        /// call made while the driver is missing subscribes the handler once more, so one detection
        /// can run it several times.
        /// </summary>
        protected void UpdatePrerequisitesStatus()
        {
            if (_driverInstallationDetector.IsInstalled)
            {
                PrerequisiteStatus = PrerequisiteStatus.Ok;
            }
            else
            {
                _driverInstallationDetector.Detected += vjoyDriverInstallationDetected;
                PrerequisiteStatus = PrerequisiteStatus.VJoyNotInstalled;
            }
        }

        /// <summary>
        /// Only an installed result changes anything. A not-installed event leaves the status as it
        /// is, and the handler is never unsubscribed.
        /// </summary>
        private void vjoyDriverInstallationDetected(object sender, VJoyDriverInstallationDetectionEventArgs e)
        {
            if (e.IsInstalled)
            {
                PrerequisiteStatus = PrerequisiteStatus.Ok;
                RaisePrerequisiteStatusChanged();
            }
        }
    }
}
