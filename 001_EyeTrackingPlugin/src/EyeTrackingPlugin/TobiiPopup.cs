/*
 * Shows a logo in the top-left corner once per run. It stays at StartAlpha for Duration seconds
 * and then fades out. Update derives the alpha from unscaled time, and OnGUI draws the texture
 * while the alpha is positive.
 */
using UnityEngine;

namespace EyeTrackingPlugin
{
    public class TobiiPopup : MonoBehaviour
    {
        public float Duration = 3.0f;
        public float FadeRate = 0.5f;
        public float StartAlpha = 0.7f;

        /// <summary>
        /// Static, so only the first popup in the process stays enabled; later instances disable
        /// themselves in Start.
        /// </summary>
        static bool _isAlreadyShown;

        Texture2D _texture;

        protected float _alpha;

        float _timeStart;

        void Start()
        {
            _timeStart = Time.unscaledTime;
            _texture = Utils.LoadTextureFromResources("TobiiLogo.png");

            if (_isAlreadyShown)
            {
                enabled = false;
            }
            _isAlreadyShown = true;
        }

        void Update()
        {
            // With the defaults, alpha is 0.7 until 3 s, 0.2 at 4 s, and zero from 4.4 s.
            _alpha = StartAlpha - Mathf.Max(0, Time.unscaledTime - (_timeStart + Duration)) * FadeRate;
        }

        void OnGUI()
        {
            if (!(_alpha > 0.0f))
            {
                return;
            }

            var ratio = 3.852f;
            // At a screen height of 1080 pixels, the logo is 75.6 by about 291 pixels.
            var height = 0.07f * Screen.height;
            var width = height * ratio;

            // This can happen if switching out of full screen.
            if (_texture == null)
            {
                _texture = Utils.LoadTextureFromResources("TobiiLogo.png");
            }
            GUI.color = new Color(1, 1, 1, _alpha);
            GUI.DrawTexture(new Rect(0, 0, width, height), _texture);
        }
    }
}
