/*
 * Unity component holding a camera reference; its per-frame Update does nothing.
 */
using UnityEngine;

namespace EyeTrackingPlugin
{
    public class HighlightAtGaze : MonoBehaviour
    {
        private void Update()
        {
        }

        /// <summary>
        /// Public, so Unity serializes it and shows it in the Inspector.
        /// </summary>
        public Camera MainCamera;
    }
}
