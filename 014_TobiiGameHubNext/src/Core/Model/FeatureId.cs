/*
 * Identifies features by a string value, with well-known identifiers declared as static fields
 * whose value equals the field's own name. AllIds uses reflection over those public static fields
 * to build a lookup from name to identifier. Any new public static FeatureId field is picked up by
 * the lookup without further registration.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;

namespace Tobii.GameHub.Next.Core.Model;

/// <summary>
/// Record struct gives equality by Value, and a default instance has a null Value.
/// </summary>
public record struct FeatureId(string Value)
{
    /// <summary>
    /// nameof keeps each Value identical to its field name, so the AllIds keys match the Values.
    /// </summary>
    public static readonly FeatureId UnityAimAtGaze = new FeatureId(nameof(UnityAimAtGaze));
    public static readonly FeatureId UnityCenterAtGaze = new FeatureId(nameof(UnityCenterAtGaze));
    public static readonly FeatureId UnityCleanUi = new FeatureId(nameof(UnityCleanUi));
    public static readonly FeatureId UnityCrosshair = new FeatureId(nameof(UnityCrosshair));
    public static readonly FeatureId UnityExtendedView = new FeatureId(nameof(UnityExtendedView));
    public static readonly FeatureId UnityFireAtGaze = new FeatureId(nameof(UnityFireAtGaze));
    public static readonly FeatureId UnityFlashlightAtGaze = new FeatureId(nameof(UnityFlashlightAtGaze));
    public static readonly FeatureId UnityGazeAware = new FeatureId(nameof(UnityGazeAware));
    public static readonly FeatureId UnityInteractAtGaze = new FeatureId(nameof(UnityInteractAtGaze));
    public static readonly FeatureId UnityRadialMenu = new FeatureId(nameof(UnityRadialMenu));
    public static readonly FeatureId UnityZoomAtGaze = new FeatureId(nameof(UnityZoomAtGaze));
    public static readonly FeatureId ExtendedView = new FeatureId(nameof(ExtendedView));
    public static readonly FeatureId ThirdPersonCamera = new FeatureId(nameof(ThirdPersonCamera));

    /// <summary>
    /// Declared after the fields because static initializers run in textual order, and placed
    /// earlier it would read default values.
    /// </summary>
    public static IImmutableDictionary<string, FeatureId> AllIds { get; } = typeof(FeatureId)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .Where(field => field.FieldType == typeof(FeatureId))
        .ToImmutableDictionary(
            field => field.Name,
            field => field.GetValue(null) is FeatureId id ? id : default
        );
}
