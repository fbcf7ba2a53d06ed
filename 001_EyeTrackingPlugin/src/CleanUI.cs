using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Gaming;
using UnityEngine;

/// <summary>
/// Fades the UI elements of its object (and children, when AffectChildren) while the gaze is not on them: the
/// opacity eases to MinimumOpacity while the gaze is outside GetViewportBounds and back to 1 while it is inside, or
/// when Clean UI is switched off.
/// </summary>
public abstract class CleanUI : MonoBehaviour
{
    public float MinimumOpacity = 0.2f;
    public float FadeSpeed = 2f;
    public float AdditionalEyetrackingMarginScale = 0.3f;
    protected bool AffectChildren = true;

    private float _opacity = 1f;

    protected abstract IEnumerable<Type> ElementTypes { get; }

    protected abstract void SetElementOpacity(Component el, float opacity);

    /// <summary>The area, in viewport units, that counts as looking at the element.</summary>
    protected abstract Rect GetViewportBounds();

    protected virtual void Init()
    {
    }

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        var target = 1f;
        if (EyeTrackingPlugin.SettingsManager.GetSettings().CleanUi.Enabled)
        {
            var gaze = TobiiAPI.GetGazePoint();
            target = gaze.IsRecent() && GetViewportBounds().Contains(gaze.Viewport) ? 1f : MinimumOpacity;
        }

        var step = FadeSpeed * Time.unscaledDeltaTime;
        _opacity = Mathf.Clamp(target, _opacity - step, _opacity + step);
        foreach (var element in Elements())
        {
            SetElementOpacity(element, _opacity);
        }
    }

    private IEnumerable<Component> Elements()
    {
        var components = AffectChildren ? GetComponentsInChildren<Component>() : GetComponents<Component>();
        return components.Where(c => ElementTypes.Any(t => t.IsInstanceOfType(c)));
    }
}
