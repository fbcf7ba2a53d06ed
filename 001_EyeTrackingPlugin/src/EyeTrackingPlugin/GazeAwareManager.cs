/*
 * Turns a MotherHeadLook character's head toward the camera when the player's gaze ray hits it,
 * then releases it after a fixed time. While no target is set, each frame tests the gaze hit; once
 * set, each frame advances a timer instead.
 */
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    public class GazeAwareManager : MonoBehaviour
    {
        private float _headLookTime = 5f;

        private MotherHeadLook _headLook;

        private float _headLookTimer;

        private MotherHeadLook HeadLook
        {
            get
            {
                // Caches the first MotherHeadLook found, searching again on later calls while none
                // exists.
                return _headLook != null ? _headLook : (_headLook = FindObjectOfType<MotherHeadLook>());
            }
        }

        private void Update()
        {
            if (!SettingsManager.GetSettings().GazeAware.Enabled)
            {
                return;
            }
            if (HeadLook == null)
            {
                return;
            }
            if (HeadLook.target == null)
            {
                Vector3 screenGaze = TobiiAPI.GetGazePoint().Screen;
                Ray gazeRay = AssetManager.MainCamera.ScreenPointToRay(screenGaze);
                RaycastHit hit;
                // Only a hit on the head-look object's own transform counts; a child collider does
                // not.
                if(Physics.Raycast(gazeRay, out hit) && HeadLook.transform == hit.collider.transform)
                {
                    HeadLook.FadeHeadWeightTo(1.0f);
                    HeadLook.target = AssetManager.MainCamera.transform;
                }
            }
            else
            {
                _headLookTimer += Time.deltaTime;
                // With 5 seconds, the fade to zero starts after 5 s and the target clears after 6
                // s, leaving one second to fade.
                if(_headLookTimer > _headLookTime)
                {
                    HeadLook.FadeHeadWeightTo(0.0f);
                }
                if(_headLookTimer > (_headLookTime + 1.0f))
                {
                    // time's up
                    HeadLook.target = null;
                    _headLookTimer = 0;
                }
            }
        }
    }
}
