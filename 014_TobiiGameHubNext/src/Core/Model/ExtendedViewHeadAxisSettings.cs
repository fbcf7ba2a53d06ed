/*
 * Holds the tuning for one head-tracking axis as an immutable value record: limit, sensitivity and
 * response-curve values, each split into negative and positive directions, plus a mirrored flag
 * for each group.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    public sealed record ExtendedViewHeadAxisSettings(
        float NegativeLimit,
        float PositiveLimit,
        bool IsLimitMirrored,
        float NegativeSensitivity,
        float PositiveSensitivity,
        bool IsSensitivityMirrored,
        float NegativeCurveDeadZone,
        float NegativeCurveMidPoint,
        float NegativeCurveStrength,
        float PositiveCurveDeadZone,
        float PositiveCurveMidPoint,
        float PositiveCurveStrength,
        bool IsCurveMirrored);
}
