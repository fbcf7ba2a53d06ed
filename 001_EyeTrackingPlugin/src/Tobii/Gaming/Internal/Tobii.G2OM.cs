/*
 * Contract for the tracking host. It is initialized with TobiiSettings and later shut down, is
 * told the user's camera, and exposes gaze, head pose, focus and connection state.
 */
using System.Collections.Generic;
using Tobii.G2OM;
using UnityEngine;

namespace Tobii.Gaming.Internal
{
    internal interface ITobiiHost
    {
        bool Initialize(TobiiSettings settings);

        void Shutdown();

        void SetCurrentUserViewPointCamera(Camera camera);

        List<FocusedCandidate> GetFocusedObjects();

        IDataProvider<GazePoint> GetGazePointDataProvider();

        IDataProvider<HeadPose> GetHeadPoseDataProvider();  

        DisplayInfo DisplayInfo { get; }

        UserPresence UserPresence { get; }

        bool IsInitialized { get; }

        bool IsConnected { get; }

        GameViewInfo GameViewInfo { get; }
    }
}
