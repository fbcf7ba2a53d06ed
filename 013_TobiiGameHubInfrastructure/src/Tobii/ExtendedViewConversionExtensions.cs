/*
 * Converts Extended View settings in both directions between the Tobii Game Integration
 * ExtendedViewSettings type and the GameHub feature model. GetDefaultFeatureConfiguration builds
 * an allowed range for each gaze and head axis from the library's metadata. It attaches the
 * feature settings from GetDefaultFeatureSettings, which turns each pair of opposite AxisSettings
 * into one ExtendedViewHeadAxisSettings through GetDefaultHeadAxisSettings. ToExtendedViewSettings
 * goes the other way: it starts from fresh library settings and copies in only the parts the model
 * has enabled. The Z axis is sign-flipped on the way into the model and flipped back on the way
 * out, so a round trip keeps its limits.
 */
namespace Tobii.GameHub.Infrastructure.Tobii
{
    using GameHub.Next.Core.Model;
    using static GameHub.Next.Core.Model.FeatureConfiguration;
    using static GameHub.Next.Core.Model.FeatureSettings;
    using global::Tobii.GameIntegration.Net;
    using FeatureSettings = GameHub.Next.Core.Model.FeatureSettings.ExtendedView;

    public static class ExtendedViewConversionExtensions
    {

        /// <summary>
        /// Builds the default configuration. Every FloatRange is read from each setting's metadata
        /// MinMaxRange, not from its current Value, so the ranges describe the bounds a setting may
        /// take rather than where it is set now.
        /// </summary>
        public static GameHub.Next.Core.Model.FeatureConfiguration.ExtendedView GetDefaultFeatureConfiguration()
        {
            // One fresh settings instance feeds both the ranges below and, through
            // GetDefaultFeatureSettings, the current values, so both come from one source.
            var settings = new ExtendedViewSettings(true);

            // Gaze yaw has a single limit setting, so its range is made symmetric from the
            // metadata maximum: a maximum of 30 gives -30..30.
            var gaze_x = new FloatRange(-settings.GazeYawLimitDegrees.Metadata.MinMaxRange.Max,
                settings.GazeYawLimitDegrees.Metadata.MinMaxRange.Max);

            // Gaze pitch has separate down and up settings: the down setting's minimum and the up
            // setting's maximum bound the range.
            var gaze_y = new FloatRange(settings.GazePitchDownLimitDegrees.Metadata.MinMaxRange.Min,
                settings.GazePitchUpLimitDegrees.Metadata.MinMaxRange.Max);

            // Head yaw, pitch, roll, X and Y all follow one pattern: the minimum of the
            // negative-side setting up to the maximum of the positive-side setting.
            var head_x = new FloatRange(settings.HeadYawLeftDegrees.Limit.Metadata.MinMaxRange.Min,
                settings.HeadYawRightDegrees.Limit.Metadata.MinMaxRange.Max);

            var head_y = new FloatRange(settings.HeadPitchDownDegrees.Limit.Metadata.MinMaxRange.Min,
                settings.HeadPitchUpDegrees.Limit.Metadata.MinMaxRange.Max);

            var head_roll = new FloatRange(settings.HeadRollLeftDegrees.Limit.Metadata.MinMaxRange.Min,
                settings.HeadRollRightDegrees.Limit.Metadata.MinMaxRange.Max);

            var head_headX = new FloatRange(settings.HeadXLeftMm.Limit.Metadata.MinMaxRange.Min,
                settings.HeadXRightMm.Limit.Metadata.MinMaxRange.Max);

            var head_headY = new FloatRange(settings.HeadYDownMm.Limit.Metadata.MinMaxRange.Min,
                settings.HeadYUpMm.Limit.Metadata.MinMaxRange.Max);

            // Z is built negated and reversed: the back setting's maximum becomes the lower bound
            // and the forward setting's minimum the upper bound. For example, a back max of 50 and
            // a forward min of 10 give -50..-10, which matches the flipped Z limits from
            // GetDefaultHeadAxisSettings.
            var head_headZ = new FloatRange(-settings.HeadZBackMm.Limit.Metadata.MinMaxRange.Max,
                -settings.HeadZForwardMm.Limit.Metadata.MinMaxRange.Min);

            var featureSettings = GetDefaultFeatureSettings(ref settings);

            return new GameHub.Next.Core.Model.FeatureConfiguration.ExtendedView(
                gaze_x,
                gaze_y,
                head_x,
                head_y,
                head_roll,
                head_headX,
                head_headY,
                head_headZ,
                featureSettings);
        }

        /// <summary>
        /// Maps the current values of library settings into the model's feature settings; settings
        /// is only read here, although it is passed by ref. The literal true and false arguments
        /// are fixed whatever the input holds. Each head axis pairs its negative and positive
        /// AxisSettings, and only Z flips the limit sign. Hotkey settings are left null, and the
        /// hotkey mode is left at its enum default.
        /// </summary>
        public static GameHub.Next.Core.Model.FeatureSettings.ExtendedView GetDefaultFeatureSettings(ref ExtendedViewSettings settings)
        {
            return new FeatureSettings(
                true,
                true,
                settings.GazeResponsiveness.Value,

                settings.GazeYawLimitDegrees.Value,
                settings.GazePitchUpLimitDegrees.Value,
                settings.GazePitchDownLimitDegrees.Value,

                true,
                settings.HeadTrackingEnabled.Value,
                settings.HeadTrackingAutoReset.Value,
                settings.HeadRotationRollEnabled.Value,
                settings.HeadPositionEnabled.Value,
                settings.RelativeHeadPositionEnabled.Value,
                settings.RotateAxisSettingsWithHead.Value,

                GetDefaultHeadAxisSettings(
                    settings.HeadYawLeftDegrees,
                    settings.HeadYawRightDegrees,
                    false),

                GetDefaultHeadAxisSettings(
                    settings.HeadPitchDownDegrees,
                    settings.HeadPitchUpDegrees,
                    false),

                GetDefaultHeadAxisSettings(
                    settings.HeadRollLeftDegrees,
                    settings.HeadRollRightDegrees,
                    false),

                GetDefaultHeadAxisSettings(
                    settings.HeadXLeftMm,
                    settings.HeadXRightMm,
                    false),

                GetDefaultHeadAxisSettings(
                    settings.HeadYDownMm,
                    settings.HeadYUpMm,
                    false),

                GetDefaultHeadAxisSettings(
                    settings.HeadZBackMm,
                    settings.HeadZForwardMm,
                    true),

                (HotkeySettings)null,
                default(EnableDisableHotkeyMode),
                false,
                (HotkeySettings)null);
        }

        /// <summary>
        /// Combines one axis's negative-side and positive-side AxisSettings, reading each side's
        /// current Value for limit, sensitivity scaling, dead zone, and S-curve midpoint and
        /// strength. flipLimitSign negates only the two limits and leaves sensitivity and curve
        /// values untouched, so a Z back limit of 40 becomes a negative limit of -40.
        /// </summary>
        private static ExtendedViewHeadAxisSettings GetDefaultHeadAxisSettings(
            AxisSettings negative,
            AxisSettings positive,
            bool flipLimitSign = false)
        {
            return new ExtendedViewHeadAxisSettings(
                flipLimitSign ? -negative.Limit.Value : negative.Limit.Value,
                flipLimitSign ? -positive.Limit.Value : positive.Limit.Value,
                true,

                negative.SensitivityScaling.Value,
                positive.SensitivityScaling.Value,
                true,

                negative.DeadZoneNorm.Value,
                negative.SCurveMidPointNorm.Value,
                negative.SCurveStrengthNorm.Value,

                positive.DeadZoneNorm.Value,
                positive.SCurveMidPointNorm.Value,
                positive.SCurveStrengthNorm.Value,
                //SupportsSCurve
                true);
        }

        /// <summary>
        /// Builds library settings from the model, starting from new ExtendedViewSettings(true), so
        /// anything not written below keeps that constructor's values. A disabled feature is
        /// expressed by zeroed values, not by leaving fields out.
        /// </summary>
        public static ExtendedViewSettings ToExtendedViewSettings(this FeatureSettings settings)
        {
            var extendedViewSettings = new ExtendedViewSettings(true);

            // With gaze disabled, all three gaze limits become 0 instead of the model's values,
            // while responsiveness below is copied either way.
            extendedViewSettings.GazeYawLimitDegrees.Value = settings.IsGazeEnabled ? settings.GazeYawLimit : 0f;
            extendedViewSettings.GazePitchUpLimitDegrees.Value = settings.IsGazeEnabled ? settings.GazePitchUpLimit : 0f;
            extendedViewSettings.GazePitchDownLimitDegrees.Value = settings.IsGazeEnabled ? settings.GazePitchDownLimit : 0f;

            extendedViewSettings.GazeResponsiveness.Value = settings.GazeResponsiveness;
            // The head flags are copied unconditionally, even though the axis values further down
            // depend on them; the library's auto-reset flag takes the model's auto-center flag.
            extendedViewSettings.HeadTrackingEnabled.Value = settings.IsHeadEnabled;
            extendedViewSettings.HeadTrackingAutoReset.Value = settings.IsHeadAutoCenterEnabled;

            extendedViewSettings.HeadPositionEnabled.Value = settings.IsHeadPositionEnabled;
            extendedViewSettings.HeadRotationRollEnabled.Value = settings.IsHeadRollEnabled;

            // Every sensitivity scaling is zeroed first, so any axis the branches below skip ends
            // with zero sensitivity. With head tracking off, all twelve stay 0; with roll off,
            // both roll sides stay 0. Limits and curve values of skipped axes are not reset and
            // keep the constructor's values.
            extendedViewSettings.HeadYawLeftDegrees.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadYawRightDegrees.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadPitchDownDegrees.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadPitchUpDegrees.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadRollLeftDegrees.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadRollRightDegrees.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadXLeftMm.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadXRightMm.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadYDownMm.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadYUpMm.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadZForwardMm.SensitivityScaling.Value = 0.0f;
            extendedViewSettings.HeadZBackMm.SensitivityScaling.Value = 0.0f;

            // Yaw and pitch are copied without a null check, so HeadYawSettings and
            // HeadPitchSettings must be non-null whenever IsHeadEnabled is true, or a
            // NullReferenceException is thrown.
            if (settings.IsHeadEnabled)
            {
                extendedViewSettings.HeadYawLeftDegrees.Limit.Value = settings.HeadYawSettings.NegativeLimit;
                extendedViewSettings.HeadYawRightDegrees.Limit.Value = settings.HeadYawSettings.PositiveLimit;

                extendedViewSettings.HeadYawLeftDegrees.SensitivityScaling.Value = settings.HeadYawSettings.NegativeSensitivity;
                extendedViewSettings.HeadYawRightDegrees.SensitivityScaling.Value = settings.HeadYawSettings.PositiveSensitivity;

                extendedViewSettings.HeadYawLeftDegrees.SCurveStrengthNorm.Value = settings.HeadYawSettings.NegativeCurveStrength;
                extendedViewSettings.HeadYawRightDegrees.SCurveStrengthNorm.Value = settings.HeadYawSettings.PositiveCurveStrength;

                extendedViewSettings.HeadYawLeftDegrees.SCurveMidPointNorm.Value = settings.HeadYawSettings.NegativeCurveMidPoint;
                extendedViewSettings.HeadYawRightDegrees.SCurveMidPointNorm.Value = settings.HeadYawSettings.PositiveCurveMidPoint;

                extendedViewSettings.HeadYawLeftDegrees.DeadZoneNorm.Value = settings.HeadYawSettings.NegativeCurveDeadZone;
                extendedViewSettings.HeadYawRightDegrees.DeadZoneNorm.Value = settings.HeadYawSettings.PositiveCurveDeadZone;

                extendedViewSettings.HeadPitchDownDegrees.Limit.Value = settings.HeadPitchSettings.NegativeLimit;
                extendedViewSettings.HeadPitchUpDegrees.Limit.Value = settings.HeadPitchSettings.PositiveLimit;
                extendedViewSettings.HeadPitchDownDegrees.SensitivityScaling.Value = settings.HeadPitchSettings.NegativeSensitivity;
                extendedViewSettings.HeadPitchUpDegrees.SensitivityScaling.Value = settings.HeadPitchSettings.PositiveSensitivity;

                extendedViewSettings.HeadPitchDownDegrees.SCurveStrengthNorm.Value = settings.HeadPitchSettings.NegativeCurveStrength;
                extendedViewSettings.HeadPitchUpDegrees.SCurveStrengthNorm.Value = settings.HeadPitchSettings.PositiveCurveStrength;

                extendedViewSettings.HeadPitchDownDegrees.SCurveMidPointNorm.Value = settings.HeadPitchSettings.NegativeCurveMidPoint;
                extendedViewSettings.HeadPitchUpDegrees.SCurveMidPointNorm.Value = settings.HeadPitchSettings.PositiveCurveMidPoint;

                extendedViewSettings.HeadPitchDownDegrees.DeadZoneNorm.Value = settings.HeadPitchSettings.NegativeCurveDeadZone;
                extendedViewSettings.HeadPitchUpDegrees.DeadZoneNorm.Value = settings.HeadPitchSettings.PositiveCurveDeadZone;

                // Roll is copied only when its settings exist and roll is enabled; otherwise only
                // its zeroed sensitivity differs from the constructor defaults.
                if (settings.HeadRollSettings != null && settings.IsHeadRollEnabled)
                {
                    extendedViewSettings.HeadRollLeftDegrees.Limit.Value = settings.HeadRollSettings.NegativeLimit;
                    extendedViewSettings.HeadRollRightDegrees.Limit.Value = settings.HeadRollSettings.PositiveLimit;

                    extendedViewSettings.HeadRollLeftDegrees.SensitivityScaling.Value = settings.HeadRollSettings.NegativeSensitivity;
                    extendedViewSettings.HeadRollRightDegrees.SensitivityScaling.Value = settings.HeadRollSettings.PositiveSensitivity;

                    extendedViewSettings.HeadRollLeftDegrees.SCurveStrengthNorm.Value = settings.HeadRollSettings.NegativeCurveStrength;
                    extendedViewSettings.HeadRollRightDegrees.SCurveStrengthNorm.Value = settings.HeadRollSettings.PositiveCurveStrength;

                    extendedViewSettings.HeadRollLeftDegrees.SCurveMidPointNorm.Value = settings.HeadRollSettings.NegativeCurveMidPoint;
                    extendedViewSettings.HeadRollRightDegrees.SCurveMidPointNorm.Value = settings.HeadRollSettings.PositiveCurveMidPoint;

                    extendedViewSettings.HeadRollLeftDegrees.DeadZoneNorm.Value = settings.HeadRollSettings.NegativeCurveDeadZone;
                    extendedViewSettings.HeadRollRightDegrees.DeadZoneNorm.Value = settings.HeadRollSettings.PositiveCurveDeadZone;
                }

                // This block runs only when head position is enabled and at least one of X, Y or Z
                // exists. Inside it, each axis is copied only if its own settings are non-null, so
                // a missing axis keeps zero sensitivity.
                if ((settings.HeadXSettings != null || settings.HeadYSettings != null || settings.HeadZSettings != null)
                    && settings.IsHeadPositionEnabled)
                {
                    // The relative-position and rotate-with-head flags are set only here, so when
                    // this block does not run they keep the constructor's values.
                    extendedViewSettings.RelativeHeadPositionEnabled.Value = settings.IsRelativeHeadPositionEnabled;
                    extendedViewSettings.RotateAxisSettingsWithHead.Value = settings.IsRotateAxisSettingsWithHeadEnabled;

                    if (settings.HeadXSettings != null)
                    {
                        extendedViewSettings.HeadXLeftMm.Limit.Value = settings.HeadXSettings.NegativeLimit;
                        extendedViewSettings.HeadXRightMm.Limit.Value = settings.HeadXSettings.PositiveLimit;

                        extendedViewSettings.HeadXLeftMm.SensitivityScaling.Value = settings.HeadXSettings.NegativeSensitivity;
                        extendedViewSettings.HeadXRightMm.SensitivityScaling.Value = settings.HeadXSettings.PositiveSensitivity;

                        extendedViewSettings.HeadXLeftMm.SCurveStrengthNorm.Value = settings.HeadXSettings.NegativeCurveStrength;
                        extendedViewSettings.HeadXRightMm.SCurveStrengthNorm.Value = settings.HeadXSettings.PositiveCurveStrength;

                        extendedViewSettings.HeadXLeftMm.SCurveMidPointNorm.Value = settings.HeadXSettings.NegativeCurveMidPoint;
                        extendedViewSettings.HeadXRightMm.SCurveMidPointNorm.Value = settings.HeadXSettings.PositiveCurveMidPoint;

                        extendedViewSettings.HeadXLeftMm.DeadZoneNorm.Value = settings.HeadXSettings.NegativeCurveDeadZone;
                        extendedViewSettings.HeadXRightMm.DeadZoneNorm.Value = settings.HeadXSettings.PositiveCurveDeadZone;
                    }

                    if (settings.HeadYSettings != null)
                    {
                        extendedViewSettings.HeadYDownMm.Limit.Value = settings.HeadYSettings.NegativeLimit;
                        extendedViewSettings.HeadYUpMm.Limit.Value = settings.HeadYSettings.PositiveLimit;

                        extendedViewSettings.HeadYDownMm.SensitivityScaling.Value = settings.HeadYSettings.NegativeSensitivity;
                        extendedViewSettings.HeadYUpMm.SensitivityScaling.Value = settings.HeadYSettings.PositiveSensitivity;

                        extendedViewSettings.HeadYDownMm.SCurveStrengthNorm.Value = settings.HeadYSettings.NegativeCurveStrength;
                        extendedViewSettings.HeadYUpMm.SCurveStrengthNorm.Value = settings.HeadYSettings.PositiveCurveStrength;

                        extendedViewSettings.HeadYDownMm.SCurveMidPointNorm.Value = settings.HeadYSettings.NegativeCurveMidPoint;
                        extendedViewSettings.HeadYUpMm.SCurveMidPointNorm.Value = settings.HeadYSettings.PositiveCurveMidPoint;

                        extendedViewSettings.HeadYDownMm.DeadZoneNorm.Value = settings.HeadYSettings.NegativeCurveDeadZone;
                        extendedViewSettings.HeadYUpMm.DeadZoneNorm.Value = settings.HeadYSettings.PositiveCurveDeadZone;
                    }

                    if (settings.HeadZSettings != null)
                    {
                        // Z limits are negated back, undoing the flip in
                        // GetDefaultHeadAxisSettings: a NegativeLimit of -40 gives a back limit of
                        // 40, which restores the library value.
                        extendedViewSettings.HeadZBackMm.Limit.Value = -settings.HeadZSettings.NegativeLimit;
                        extendedViewSettings.HeadZForwardMm.Limit.Value = -settings.HeadZSettings.PositiveLimit;

                        extendedViewSettings.HeadZBackMm.SensitivityScaling.Value = settings.HeadZSettings.NegativeSensitivity;
                        extendedViewSettings.HeadZForwardMm.SensitivityScaling.Value = settings.HeadZSettings.PositiveSensitivity;

                        extendedViewSettings.HeadZBackMm.SCurveStrengthNorm.Value = settings.HeadZSettings.NegativeCurveStrength;
                        extendedViewSettings.HeadZForwardMm.SCurveStrengthNorm.Value = settings.HeadZSettings.PositiveCurveStrength;

                        extendedViewSettings.HeadZBackMm.SCurveMidPointNorm.Value = settings.HeadZSettings.NegativeCurveMidPoint;
                        extendedViewSettings.HeadZForwardMm.SCurveMidPointNorm.Value = settings.HeadZSettings.PositiveCurveMidPoint;

                        extendedViewSettings.HeadZBackMm.DeadZoneNorm.Value = settings.HeadZSettings.NegativeCurveDeadZone;
                        extendedViewSettings.HeadZForwardMm.DeadZoneNorm.Value = settings.HeadZSettings.PositiveCurveDeadZone;
                    }
                }
            }

            return extendedViewSettings;
        }

    }
}
