using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    /// <summary>
    /// Center at gaze on a map: while NavigationKey is held the view zooms out to TargetZoomOutLevel; on release it
    /// moves to the ground point under the gaze and zooms to MediumZoomLevel (or back to where it started, if
    /// nearer).
    /// </summary>
    public abstract class MapNavigationBase : MonoBehaviour
    {
        public KeyCode NavigationKey;
        public float MediumZoomLevel = 1f;
        public float TargetZoomOutLevel = 2f;

        private enum State { Idle, ZoomingOut, Moving }

        private State _state;
        private float _startZoomLevel;
        private Vector3 _target;

        protected abstract float GetCurrentZoomLevel();

        protected abstract bool IsInteractionAllowed();

        protected abstract bool ZoomOut(float currentZoomLevel, float targetZoomLevel);

        protected abstract bool MoveTo(Vector3 targetGroundPosition, float targetZoomLevel);

        protected abstract Vector3 ProjectScreenPointToGroundPosition(Vector2 screenPoint);

        protected virtual void DoOptionalInitializeInteractionWork()
        {
        }

        private void LateUpdate()
        {
            // Any frame where interaction is not allowed drops back to Idle, so a held key or a
            // pending move is abandoned rather than resumed later.
            if (!IsInteractionAllowed())
            {
                _state = State.Idle;
                return;
            }

            switch (_state)
            {
                case State.Idle:
                    // KeyCode.None switches the interaction off entirely.
                    if (NavigationKey != KeyCode.None && Input.GetKeyDown(NavigationKey))
                    {
                        // The starting zoom is taken once per press; Moving later zooms to the
                        // smaller of it and MediumZoomLevel, e.g. start 0.5 and medium 1 give 0.5,
                        // start 3 gives 1.
                        _startZoomLevel = GetCurrentZoomLevel();
                        DoOptionalInitializeInteractionWork();
                        _state = State.ZoomingOut;
                    }
                    break;
                case State.ZoomingOut:
                    // ZoomOut's result is ignored; it is called again every frame the key stays
                    // held.
                    if (Input.GetKey(NavigationKey))
                    {
                        ZoomOut(GetCurrentZoomLevel(), TargetZoomOutLevel);
                        break;
                    }

                    var gaze = TobiiAPI.GetGazePoint();
                    // A stale gaze sample ends the interaction with no move, leaving the view
                    // zoomed out.
                    if (!gaze.IsRecent())
                    {
                        _state = State.Idle;
                        break;
                    }

                    _target = ProjectScreenPointToGroundPosition(gaze.Screen);
                    DoOptionalInitializeInteractionWork();
                    _state = State.Moving;
                    break;
                case State.Moving:
                    // Retried every frame until MoveTo reports it has arrived.
                    if (MoveTo(_target, Mathf.Min(MediumZoomLevel, _startZoomLevel)))
                    {
                        _state = State.Idle;
                    }
                    break;
            }
        }
    }
}
