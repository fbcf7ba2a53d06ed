/*
 * Holds, for the extended view feature, the allowed limit ranges for gaze and head axes together
 * with the settings it starts with. A null optional range marks that axis as unsupported, and the
 * Supports properties are derived from those nulls. The DontSupport methods return copies that
 * clear the ranges and switch off the matching parts of the default settings together, so the
 * defaults never enable an axis that has no range. Update lets callers chain such changes as one
 * transformation.
 */
using System;

namespace Tobii.GameHub.Next.Core.Model;

/// <summary>
/// Represents what features are active at launch and what capabilities they support.
/// </summary>
public abstract partial record FeatureConfiguration
{
    public sealed partial record ExtendedView(
        FloatRange GazeYawLimitRange,
        FloatRange GazePitchLimitRange,
        FloatRange HeadYawLimitRange,
        FloatRange HeadPitchLimitRange,
        FloatRange? HeadRollLimitRange,
        FloatRange? HeadXLimitRange,
        FloatRange? HeadYLimitRange,
        FloatRange? HeadZLimitRange,
        FeatureSettings.ExtendedView DefaultSettings
    )
    {
        /// <summary>
        /// These explicit init properties take their values from the primary constructor
        /// parameters, so `with` expressions can replace each one.
        /// </summary>
        public FloatRange GazeYawLimitRange { get; init; } = GazeYawLimitRange;
        public FloatRange GazePitchLimitRange { get; init; } = GazePitchLimitRange;
        public FloatRange HeadYawLimitRange { get; init; } = HeadYawLimitRange;
        public FloatRange HeadPitchLimitRange { get; init; } = HeadPitchLimitRange;

        /// <summary>
        /// Null means head roll is unsupported, which is the state DontSupportHeadRoll produces.
        /// </summary>
        public FloatRange? HeadRollLimitRange { get; init; } = HeadRollLimitRange;

        public FloatRange? HeadXLimitRange { get; init; } = HeadXLimitRange;
        public FloatRange? HeadYLimitRange { get; init; } = HeadYLimitRange;
        public FloatRange? HeadZLimitRange { get; init; } = HeadZLimitRange;

        // Corresponds to the default value of the feature's settings
        public FeatureSettings.ExtendedView DefaultSettings { get; init; } = DefaultSettings;

        /// <summary>
        /// Support is read only from whether the range is present, so setting a range is what
        /// enables an axis.
        /// </summary>
        public bool SupportsHeadX => HeadXLimitRange != null;
        public bool SupportsHeadY => HeadYLimitRange != null;
        public bool SupportsHeadZ => HeadZLimitRange != null;
        /// <summary>
        /// True if at least one axis has a range: for example, only HeadZLimitRange set gives true.
        /// </summary>
        public bool SupportsHeadPosition => SupportsHeadX || SupportsHeadY || SupportsHeadZ;

        /// <summary>
        /// Returns a new record and leaves this one unchanged, also disabling roll in the defaults
        /// and dropping its settings.
        /// </summary>
        public ExtendedView DontSupportHeadRoll() => this with
        {
            HeadRollLimitRange = default,
            DefaultSettings = DefaultSettings with
            {
                IsHeadRollEnabled = false,
                HeadRollSettings = null
            }
        };

        /// <summary>
        /// Clears all three position axes at once, so afterwards SupportsHeadPosition is false.
        /// </summary>
        public ExtendedView DontSupportHeadPosition() => this with
        {
            HeadXLimitRange = default,
            HeadYLimitRange = default,
            HeadZLimitRange = default,
            DefaultSettings = DefaultSettings with
            {
                IsHeadPositionEnabled = false,
                HeadXSettings = null,
                HeadYSettings = null,
                HeadZSettings = null
            }
        };

        /// <summary>
        /// The function's return value becomes the result unchecked, which allows chaining calls
        /// such as DontSupportHeadRoll inside one expression.
        /// </summary>
        public ExtendedView Update(Func<ExtendedView, ExtendedView> update) => update(this);
    };
}
