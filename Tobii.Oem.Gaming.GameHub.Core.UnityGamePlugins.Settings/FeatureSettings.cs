namespace Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings
{
    // One block per feature. Public fields: the desktop features set Enabled through
    // reflection (GetField("Enabled")) on a boxed copy.

    public struct AimAtGazeSettings
    {
        /// <summary>
        /// Enabled must stay a public field with this name, because a rename or a property breaks
        /// the GetField("Enabled") lookup. The change lands on the boxed copy only, so that box
        /// must be unboxed to keep it.
        /// </summary>
        public bool Enabled;
    }

    public struct CenterAtGazeSettings
    {
        public bool Enabled;

        /// <summary>Unity key code of the centering key; 0 unassigned, -1 not convertible.</summary>
        public int CenterKey;
    }

    public struct CleanUiSettings
    {
        public bool Enabled;
    }

    /// <summary>
    /// A default instance has every value at zero and every flag false.
    /// </summary>
    public struct ExtendedViewSettings
    {
        public bool Enabled;
        public float GazeViewResponsiveness;
        public float GazeViewMinimumExtensionAngleDegrees;
        public float HeadViewSensitivityScale;
    }

    public struct FireAtGazeSettings
    {
        public bool Enabled;
    }

    public struct FlashlightAtGazeSettings
    {
        public bool Enabled;
    }

    public struct GazeAwareSettings
    {
        public bool Enabled;
    }

    public struct InteractAtGazeSettings
    {
        public bool Enabled;
    }

    public struct RadialMenusSettings
    {
        public bool Enabled;
    }

    public struct ZoomAtGazeSettings
    {
        public bool Enabled;
    }

    public struct HighlightAtGazeSettings
    {
        public bool Enabled;
    }

    public struct KeyboardLightSettings
    {
        public bool Enabled;
    }

    public struct KeyboardSettings
    {
        public bool Enabled;

        /// <summary>Unity key codes.</summary>
        public int ZoomKey;
        public int InteractKey;
    }

    public struct MiscSettings
    {
        public float ClickTime;
        public bool CrosshairEnabled;
        public bool GazeAwareEnabled;
        public bool LockOnTargetEnabled;
    }

    public struct DwellSettings
    {
        public bool Enabled;
        public float Delay;
        public float Time;
    }
}
