/*
 * Polls the game integration API for gaze, head pose and extended-view data and caches the latest
 * values for readers. Whenever tracker information yields a different TrackerStatus, it sends a
 * status message. Update is the loop body: it pumps the API, refreshes the caches and recomputes
 * status, and on 3-second timers it refreshes tracker infos and re-resolves the tracked game's
 * main window. TrackWindowFor and StopTrackingWindow set which process window the API follows. The
 * tracker serial number is pushed to statistics, with an upload at each device change.
 * StartStopwatches is expected before the Update loop so the timers count.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Statistics;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using AbreVinci.Embryo.App;
using Tobii.GameIntegration.Net;
using TrackerStatus = Tobii.GameHub.Next.Core.Model.TrackerStatus;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public class TobiiTracker : DisposableBase, ITobiiTracker, ITrackerController
    {
        private IProcessInfo _processInfo;
        private IntPtr _windowHandle = IntPtr.Zero;
        /// <summary>
        /// Restarted by each LatestHeadPose read; head pose is fetched only while this reads under
        /// 1000 ms, so polling pauses when nobody reads the pose.
        /// </summary>
        private readonly Stopwatch _headPoseReadStopwatch = new Stopwatch();
        private GazePoint _lastGazePoint;
        private HeadPose _lastHeadPose;
        private Transformation _lastExtendedViewTransformation;
        private TrackerStatus _lastTrackerStatus;
        /// <summary>
        /// Serial number last given to statistics; null means no device session is open.
        /// </summary>
        private string _lastTrackerIdSentToStatistics;
        private bool _isReadingHeadPose;
        private readonly Stopwatch _trackerInfosUpdateStopwatch = new Stopwatch();
        private readonly Stopwatch _refreshTrackedWindowStopwatch = new Stopwatch();
        
        private readonly ITobiiGameIntegrationApi _tobiiGameIntegration;
        private readonly ILogger _logger;
        private readonly IStatisticsSetup _statisticsRecorder;
        private readonly IMessageDispatcher<Message> _messageDispatcher;

        private const int HeadPoseReadTimeoutMilliseconds = 1000;
        private const int TrackerInfosUpdateIntervalMilliseconds = 3000;
        private const int RefreshTrackedWindowIntervalMilliseconds = 3000;

        /// <summary>
        /// A zero handle means no window has been handed to the API: none was set,
        /// StopTrackingWindow cleared it, or no window was ever resolved.
        /// </summary>
        private bool IsTgiTrackingWindow => _windowHandle != IntPtr.Zero;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
        
        public TobiiTracker(ITobiiGameIntegrationApi tobiiGameIntegration, ILogger logger, IStatisticsSetup statisticsRecorder, 
            IMessageDispatcher<Message> messageDispatcher)
        {
            _tobiiGameIntegration = tobiiGameIntegration;
            _logger = logger;
            _statisticsRecorder = statisticsRecorder;
            _messageDispatcher = messageDispatcher;
            _lastTrackerStatus = TrackerStatus.NoTrackerConnected;
            // Runs once at construction, so a connected tracker is reported before the first
            // Update.
            UpdateTrackerStatus();
        }

        public GazePoint LatestGazePoint => _lastGazePoint;

        public HeadPose LatestHeadPose
        {
            get
            {
                // Reading restarts the head-pose timeout. For example, after 2 s without readers
                // the first read returns the stale pose, and the next Update resumes fetching.
                _headPoseReadStopwatch.Restart();
                return _lastHeadPose;
            }
        }

        public Transformation LatestExtendedViewTransformation => _lastExtendedViewTransformation;

        public DateTime? TimeOfStart { get; private set; }

        /// <summary>
        /// Falls back to a default rectangle when GetWindowRect fails, which includes the zero
        /// handle used when no window is tracked.
        /// </summary>
        public TobiiRectangle TrackedWindowRectangle => GetWindowRect(_windowHandle);

        public void TrackWindowFor(IProcessInfo processInfo)
        {
            // The process is kept even when no handle is found, so the periodic refresh can retry
            // until its main window exists.
            _processInfo = processInfo;

            if (_processInfo.IsNotNull())
            {
                var handle = IntPtr.Zero;
                
                try
                {
                    handle = GetWindowHandle(_processInfo.Id);
                }
                catch (Exception e)
                {
                    _logger.Write(LogEntrySeverity.Error, e, "Unhandled exception");
                }

                // The API is told only about a new non-zero handle. A failed lookup keeps the
                // previous window tracked, and an unchanged handle avoids a repeat TrackWindow
                // call.
                if (!handle.Equals(IntPtr.Zero) && !handle.Equals(_windowHandle))
                {
                    _windowHandle = handle;
                    _tobiiGameIntegration.TrackWindow(_windowHandle);
                }
            }
        }

        public void StopTrackingWindow()
        {
            _processInfo = null;
            _windowHandle = IntPtr.Zero;
            // Clearing the process also stops the periodic refresh from tracking the window again.
            _tobiiGameIntegration.StopTracking();
        }

        public void StartStopwatches()
        {
            _headPoseReadStopwatch.Start();
            _trackerInfosUpdateStopwatch.Start();
            _refreshTrackedWindowStopwatch.Start();
        }

        public void Update()
        {
            _tobiiGameIntegration.Update();
            
            if (_tobiiGameIntegration.TryGetLatestGazePoint(out var latestGazePoint))
            {
                _lastGazePoint = latestGazePoint;
            }

            // Before StartStopwatches this stopwatch reads 0 ms, so head pose is fetched; once it
            // runs, the flag turns false 1000 ms after the last LatestHeadPose read.
            _isReadingHeadPose = _headPoseReadStopwatch.ElapsedMilliseconds < HeadPoseReadTimeoutMilliseconds;
            if (_isReadingHeadPose)
            {
                if (_tobiiGameIntegration.TryGetLatestHeadPose(out var latestHeadPose))
                {
                    _lastHeadPose = latestHeadPose;
                }
            }
            
            // Fetched on every Update with no success check, unlike gaze and head pose, which keep
            // their last value when TryGet fails.
            _lastExtendedViewTransformation = _tobiiGameIntegration.GetExtendedViewTransformation();
            
            UpdateTrackerStatus();

            // The test is strictly greater than 3000 ms, and the stopwatch restarts after the
            // work, so the next run waits another full interval.
            if (_trackerInfosUpdateStopwatch.ElapsedMilliseconds > TrackerInfosUpdateIntervalMilliseconds)
            {
                _tobiiGameIntegration.UpdateTrackerInfos();
                _trackerInfosUpdateStopwatch.Restart();
            }
            
            if (_refreshTrackedWindowStopwatch.ElapsedMilliseconds > RefreshTrackedWindowIntervalMilliseconds)
            {
                RefreshTrackedWindow();
                _refreshTrackedWindowStopwatch.Restart();
            }
        }

        private void UpdateTrackerStatus()
        {
            // Starting from the previous status means a null GetTrackerInfos result leaves the
            // connection and capability flags as they were.
            var isTrackerConnected = _lastTrackerStatus.IsAnyTrackerConnected;
            var isGazeSupported = _lastTrackerStatus.Capability.IsGazeSupported;
            var isHeadPoseSupported = _lastTrackerStatus.Capability.IsHeadPoseSupported;
            var isTrackerD2C = _lastTrackerStatus.Capability.IsTrackerD2C;
            var trackerInfos = _tobiiGameIntegration.GetTrackerInfos();
            if (trackerInfos.IsNotNull())
            {
                var attachedTrackerInfos = trackerInfos.FindAll(ti => ti.IsAttached);
                isTrackerConnected = !attachedTrackerInfos.IsEmpty();
                if (isTrackerConnected)
                {
                    // Preference among attached trackers: one with both gaze and head, then gaze
                    // only, then head only, then the first attached.
                    var trackerInfo =
                        attachedTrackerInfos.Find(
                            ti => ti.Capabilities.HasFlag(CapabilityFlags.Gaze) &&
                                  ti.Capabilities.HasFlag(CapabilityFlags.Head));

                    trackerInfo ??= attachedTrackerInfos.Find(
                        ti => ti.Capabilities.HasFlag(CapabilityFlags.Gaze));


                    trackerInfo ??= attachedTrackerInfos.Find(
                        ti => ti.Capabilities.HasFlag(CapabilityFlags.Head));


                    trackerInfo ??= attachedTrackerInfos.FirstOrDefault();

                    UpdateStatisticsTrackerId(trackerInfo);
                    
                    isHeadPoseSupported = trackerInfo.Capabilities.HasFlag(CapabilityFlags.Head);
                    isGazeSupported = trackerInfo.Capabilities.HasFlag(CapabilityFlags.Gaze);
                    // The D2C flag is set only by an exact, case-sensitive match on this model
                    // name.
                    isTrackerD2C = trackerInfo.ModelName.Equals("AHORIZOND2C");
                }
                else
                {
                    // With no attached tracker, any open statistics device session ends and all
                    // capabilities are cleared.
                    ResetStatisticsTrackerId();
                    
                    isHeadPoseSupported = false;
                    isGazeSupported = false;
                    isTrackerD2C = false;
                }
            }
            
            // True only while a game window handle is set and the API reports no tracker
            // connected.
            var cannotTrackGameWindow = IsTgiTrackingWindow && !_tobiiGameIntegration.IsTrackerConnected();
            var isTrackerEnabled = _tobiiGameIntegration.IsTrackerEnabled();
            var isAnyTrackerConnected = _tobiiGameIntegration.IsTrackerConnected();
            var capability = new TrackerCapability(isGazeSupported, isHeadPoseSupported, isTrackerD2C);
            var trackerStatus = new TrackerStatus(isTrackerConnected, isTrackerEnabled, isAnyTrackerConnected, cannotTrackGameWindow, capability);
            
            // A message is sent only when the new status differs from the cached one, so an
            // unchanged status sends nothing on each loop.
            if (trackerStatus != _lastTrackerStatus)
            {
                _lastTrackerStatus = trackerStatus;
                _messageDispatcher.DispatchMessage(new Message.OnTrackerStatusChanged(trackerStatus));
            }
        }

        private void UpdateStatisticsTrackerId(TrackerInfo trackerInfo)
        {
            if (trackerInfo.IsNotNull() && trackerInfo.SerialNumber.IsNotNullAndNotEmpty())
            {
                // The first serial opens a session without uploading. A different serial first
                // uploads what was recorded for the old device, then switches the tracker id. A
                // repeated serial does nothing.
                if (_lastTrackerIdSentToStatistics.IsNull() || _lastTrackerIdSentToStatistics != trackerInfo.SerialNumber)
                {
                    if (_lastTrackerIdSentToStatistics.IsNull())
                    {
                        _logger.Write(LogEntrySeverity.Info, "Device session started");
                    }
                    else
                    {
                        _logger.Write(LogEntrySeverity.Info, "Device session reset");
                        _statisticsRecorder.Upload();
                    }

                    _statisticsRecorder.SetTrackerId(trackerInfo.SerialNumber);
                    ((IStatisticsRecorder)_statisticsRecorder).Record("eyetracker.model", new object[]{trackerInfo.ModelName});
                    _lastTrackerIdSentToStatistics = trackerInfo.SerialNumber;
                    _logger.Write(LogEntrySeverity.Info, "trackerInfo.ModelName: " + trackerInfo.ModelName);
                    _logger.Write(LogEntrySeverity.Info, "trackerInfo.SerialNumber: " + trackerInfo.SerialNumber);
                }
            }
        }

        private void ResetStatisticsTrackerId()
        {
            // Acts only when a session is open, so repeated calls while disconnected upload just
            // once.
            if (!_lastTrackerIdSentToStatistics.IsNull())
            {
                _lastTrackerIdSentToStatistics = null;
                _statisticsRecorder.Upload();
                _logger.Write(LogEntrySeverity.Info, "Device session ended");
            }
        }

        protected override void DisposeManagedResources()
        {
            // The integration API is shut down before the base dispose runs.
            _tobiiGameIntegration.Shutdown();
            base.DisposeManagedResources();
            _logger.Write(LogEntrySeverity.Info, "TobiiTrackerController was disposed");
        }

        private void RefreshTrackedWindow()
        {
            if (_processInfo.IsNotNull())
            {
                // Looks up the main window of the same process again, picking up a window created
                // or replaced since the last lookup.
                TrackWindowFor(_processInfo);
            }
        }

        private IntPtr GetWindowHandle(int processId)
        {
            var process = GetProcess(processId);

            if (process.IsNull())
            {
                return IntPtr.Zero;
            }

            return GetWindowHandle(process);
        }

        private IntPtr GetWindowHandle(System.Diagnostics.Process process)
        {
            try
            {
                // Refresh drops the Process object's cached data, so MainWindowHandle is read
                // anew.
                process.Refresh();
                return process.MainWindowHandle;
            }
            catch (Exception e)
            {
                _logger.Write(LogEntrySeverity.Error, e, "Failed to get MainWindowHandle from the process.");
                return IntPtr.Zero;
            }
        }

        private System.Diagnostics.Process GetProcess(int processId)
        {
            try
            {
                // GetProcessById throws when no process has that id, for example after the game
                // exits; the exception is logged and turned into null.
                return System.Diagnostics.Process.GetProcessById(processId);
            }
            catch (Exception e)
            {
                _logger.Write(LogEntrySeverity.Error, e, "Failed to GetProcessById.");
                return null;
            }
        }

        private TobiiRectangle GetWindowRect(IntPtr windowPtr)
        {
            TobiiRectangle tobiiRectangle = default(TobiiRectangle);
            if (GetWindowRect(windowPtr, out var lpRect))
            {
                tobiiRectangle = new TobiiRectangle
                {
                    Top = lpRect.Top,
                    Left = lpRect.Left,
                    Bottom = lpRect.Bottom,
                    Right = lpRect.Right
                };
            }

            return tobiiRectangle;
        }
        
        public void ResetExtendedViewTransform()
        {
            _tobiiGameIntegration.ResetExtendedViewDefaultHeadPose();
        }

        public void UpdateExtendedViewSettings(ExtendedViewSettings extendedViewSettings)
        {
            _tobiiGameIntegration.UpdateExtendedViewSettings(extendedViewSettings);
        }

        /// <summary>
        /// Field order matches the Win32 RECT layout that GetWindowRect fills.
        /// </summary>
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
