/*
 * Defines per-feature settings as immutable records nested in one abstract base, each passing its
 * own IsEnabled flag up to the base. A static map from each nested type's simple name to its Type
 * is built by reflection, so a feature name can be turned into its settings type.
 */
using System;
using System.Collections.Immutable;

namespace Tobii.GameHub.Next.Core.Model
{
    public abstract record FeatureSettings(bool IsEnabled)
    {
        /// <summary>
        /// GetNestedTypes() with no flags returns only public nested types, so every record below
        /// is included automatically and a new one is picked up without edits. A non-public nested
        /// type would be left out. Keys are simple names such as "UnityCrosshair", so two nested
        /// types with the same name would make this initializer throw.
        /// </summary>
        public static IImmutableDictionary<string, Type> AllTypes { get; } = typeof(FeatureSettings).GetNestedTypes().ToImmutableDictionary(type => type.Name, type => type);
 
        public sealed record UnityAimAtGaze(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        /// <summary>
        /// Center holds the hotkey settings that go with this feature.
        /// </summary>
        public sealed record UnityCenterAtGaze(bool IsEnabled, HotkeySettings Center) : FeatureSettings(IsEnabled);
 
        public sealed record UnityCleanUi(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        public sealed record UnityCrosshair(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        public sealed record UnityExtendedView(bool IsEnabled, float GazeViewResponsiveness, float GazeViewMinimumExtensionAngleDegrees, float HeadViewSensitivityScale) : FeatureSettings(IsEnabled);
 
        public sealed record UnityFireAtGaze(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        public sealed record UnityFlashlightAtGaze(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        public sealed record UnityGazeAware(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        public sealed record UnityInteractAtGaze(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        public sealed record UnityRadialMenu(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        public sealed record UnityZoomAtGaze(bool IsEnabled) : FeatureSettings(IsEnabled);
 
        /// <summary>
        /// The gaze parameters come first, then the head toggles, then one axis record per rotation
        /// and position axis, then the hotkey and reset options.
        /// </summary>
        public sealed record ExtendedView(bool IsEnabled,
            bool IsGazeEnabled, float GazeResponsiveness, float GazeYawLimit, float GazePitchUpLimit, float GazePitchDownLimit, bool GazePitchMirrored,
            bool IsHeadEnabled, bool IsHeadAutoCenterEnabled, bool IsHeadRollEnabled, bool IsHeadPositionEnabled, bool IsRelativeHeadPositionEnabled, bool IsRotateAxisSettingsWithHeadEnabled,
            ExtendedViewHeadAxisSettings HeadYawSettings, ExtendedViewHeadAxisSettings HeadPitchSettings, ExtendedViewHeadAxisSettings HeadRollSettings, ExtendedViewHeadAxisSettings HeadXSettings, ExtendedViewHeadAxisSettings HeadYSettings, ExtendedViewHeadAxisSettings HeadZSettings,
            HotkeySettings EnableDisableHotkey, EnableDisableHotkeyMode EnableDisableHotkeyMode, bool ShouldResetViewOnDisable, HotkeySettings ResetViewHotkey)
            : FeatureSettings(IsEnabled);
 
        public sealed record ThirdPersonCamera(bool IsEnabled, bool IsOrbital, float Distance, bool IsRollEnabled, bool IsHeadPositionEnabled) : FeatureSettings(IsEnabled);
    }
}
