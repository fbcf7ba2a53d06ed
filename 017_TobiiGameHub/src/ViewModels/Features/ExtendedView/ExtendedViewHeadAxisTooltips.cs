/*
 * Holds the ten tooltip strings for one head-tracking axis as five negative/positive pairs: limit,
 * sensitivity, curve strength, curve midpoint and curve dead zone. Six preset instances, one per
 * axis, are built once from the Resources class when the type is first initialized, and they stay
 * fixed after that. Rotational presets use the degree-based limit tooltips, while translational
 * presets use the millimetre-based ones.
 */
using JetBrains.Annotations;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    /// <summary>
    /// In each pair, the negative-direction string comes first and the positive-direction string
    /// second, so the argument order decides which side of the axis a tooltip describes. The
    /// CanBeNull annotations are only analyzer hints and are not checked at runtime, so callers
    /// must handle any null member.
    /// </summary>
    public record ExtendedViewHeadAxisTooltips(
        [CanBeNull] string NegativeLimitTemplate,
        [CanBeNull] string PositiveLimitTemplate,
        [CanBeNull] string NegativeSensitivityTemplate,
        [CanBeNull] string PositiveSensitivityTemplate,
        [CanBeNull] string NegativeCurveStrengthTemplate,
        [CanBeNull] string PositiveCurveStrengthTemplate,
        [CanBeNull] string NegativeCurveMidPointTemplate,
        [CanBeNull] string PositiveCurveMidPointTemplate,
        [CanBeNull] string NegativeCurveDeadZoneTemplate,
        [CanBeNull] string PositiveCurveDeadZoneTemplate)
    {
        /// <summary>
        /// Yaw maps the negative side to Left and the positive side to Right, using the degree
        /// limit tooltips.
        /// </summary>
        public static readonly ExtendedViewHeadAxisTooltips Yaw = new ExtendedViewHeadAxisTooltips(
                    Resources.LeftLimitDegreesTooltip,
                    Resources.RightLimitDegreesTooltip,
                    Resources.LeftSensitivityTooltip,
                    Resources.RightSensitivityTooltip,
                    Resources.LeftStrengthTooltip,
                    Resources.RightStrengthTooltip,
                    Resources.LeftMidpointTooltip,
                    Resources.RightMidpointTooltip,
                    Resources.LeftDeadzoneTooltip,
                    Resources.RightDeadzoneTooltip
                );
                
                
        /// <summary>
        /// Pitch maps the negative side to Down and the positive side to Up, so the vertical
        /// rotation reads as down/up rather than left/right.
        /// </summary>
        public static readonly ExtendedViewHeadAxisTooltips Pitch = new ExtendedViewHeadAxisTooltips(
                    Resources.DownLimitDegreesTooltip,
                    Resources.UpLimitDegreesTooltip,
                    Resources.DownSensitivityTooltip,
                    Resources.UpSensitivityTooltip,
                    Resources.DownStrengthTooltip,
                    Resources.UpStrengthTooltip,
                    Resources.DownMidpointTooltip,
                    Resources.UpMidpointTooltip,
                    Resources.DownDeadzoneTooltip,
                    Resources.UpDeadzoneTooltip
                );

        /// <summary>
        /// Roll takes exactly the same resource entries as Yaw. Because record equality compares
        /// members by value, Roll and Yaw compare equal whenever those entries return equal
        /// strings.
        /// </summary>
        public static readonly ExtendedViewHeadAxisTooltips Roll = new ExtendedViewHeadAxisTooltips(
                    Resources.LeftLimitDegreesTooltip,
                    Resources.RightLimitDegreesTooltip,
                    Resources.LeftSensitivityTooltip,
                    Resources.RightSensitivityTooltip,
                    Resources.LeftStrengthTooltip,
                    Resources.RightStrengthTooltip,
                    Resources.LeftMidpointTooltip,
                    Resources.RightMidpointTooltip,
                    Resources.LeftDeadzoneTooltip,
                    Resources.RightDeadzoneTooltip
                );

        /// <summary>
        /// X is the first translational preset, so its limit pair switches to the millimetre
        /// tooltips. The other four pairs reuse the same left/right entries as Yaw.
        /// </summary>
        public static readonly ExtendedViewHeadAxisTooltips X = new ExtendedViewHeadAxisTooltips(
                    Resources.LeftLimitMillimetersTooltip,
                    Resources.RightLimitMillimetersTooltip,
                    Resources.LeftSensitivityTooltip,
                    Resources.RightSensitivityTooltip,
                    Resources.LeftStrengthTooltip,
                    Resources.RightStrengthTooltip,
                    Resources.LeftMidpointTooltip,
                    Resources.RightMidpointTooltip,
                    Resources.LeftDeadzoneTooltip,
                    Resources.RightDeadzoneTooltip
                );

        /// <summary>
        /// Y pairs the millimetre limit tooltips with the down/up entries that Pitch also uses.
        /// </summary>
        public static readonly ExtendedViewHeadAxisTooltips Y = new ExtendedViewHeadAxisTooltips(
                    Resources.DownLimitMillimetersTooltip,
                    Resources.UpLimitMillimetersTooltip,
                    Resources.DownSensitivityTooltip,
                    Resources.UpSensitivityTooltip,
                    Resources.DownStrengthTooltip,
                    Resources.UpStrengthTooltip,
                    Resources.DownMidpointTooltip,
                    Resources.UpMidpointTooltip,
                    Resources.DownDeadzoneTooltip,
                    Resources.UpDeadzoneTooltip
                );

        /// <summary>
        /// Z is the only preset with Back on the negative side and Forward on the positive side,
        /// and all ten of its entries are used by no other preset.
        /// </summary>
        public static readonly ExtendedViewHeadAxisTooltips Z = new ExtendedViewHeadAxisTooltips(
                    Resources.BackLimitMillimetersTooltip,
                    Resources.ForwardLimitMillimetersTooltip,
                    Resources.BackSensitivityTooltip,
                    Resources.ForwardSensitivityTooltip,
                    Resources.BackStrengthTooltip,
                    Resources.ForwardStrengthTooltip,
                    Resources.BackMidpointTooltip,
                    Resources.ForwardMidpointTooltip,
                    Resources.BackDeadzoneTooltip,
                    Resources.ForwardDeadzoneTooltip
                );
    }
}
