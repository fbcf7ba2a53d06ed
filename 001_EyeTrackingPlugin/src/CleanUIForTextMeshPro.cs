/*
 * Makes TextMeshPro text work with the CleanUI base class by setting its alpha for fading and by
 * reporting the area it covers in viewport space for eye tracking. The text's local bounds go to
 * world space through the owning transform, are projected by the main camera to screen pixels, and
 * are then widened by a margin and divided by the screen size. CalculateCompositeBounds does the
 * same for several objects, merging their screen bounds first and using a fixed margin scale.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CleanUIForTextMeshPro : CleanUI
{
    protected override IEnumerable<Type> ElementTypes { get; }

    public CleanUIForTextMeshPro()
    {
        var elementTypes = new List<Type> { typeof(TextMeshPro) };
        ElementTypes = elementTypes;
    }

    protected override void SetElementOpacity(Component el, float opacity)
    {
        var tmp = el as TextMeshPro;
        // Only alpha changes and RGB is kept; el must be a TextMeshPro, since otherwise the cast
        // yields null and this line throws.
        tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, opacity);
    }

    protected override Rect GetViewportBounds()
    {
        // Reads the TextMeshPro on this same GameObject, so the component must sit beside this
        // script.
        var bounds = ToScreenBounds(transform, GetComponent<TextMeshPro>().bounds);
        return CalculateViewportBounds(AdditionalEyetrackingMarginScale, bounds.min, bounds.max);
    }

    private static Bounds ToScreenBounds(Transform owner, Bounds localBounds)
    {
        var cam = Camera.main;
        var projectedMin = cam.WorldToScreenPoint(owner.TransformPoint(localBounds.min));
        var projectedMax = cam.WorldToScreenPoint(owner.TransformPoint(localBounds.max));
        var screenBounds = new Bounds();
        // Min and max are rebuilt per axis because the projected corners can come out swapped, for
        // example with rotated text.
        screenBounds.SetMinMax(Vector3.Min(projectedMin, projectedMax), Vector3.Max(projectedMin, projectedMax));
        return screenBounds;
    }

    private static Rect CalculateViewportBounds(float additionalEyetrackingMarginScale,
        Vector2 areaWorldSpaceMin, Vector2 areaWorldSpaceMax)
    {
        var viewport = new Rect(areaWorldSpaceMin.x,
            areaWorldSpaceMin.y,
            areaWorldSpaceMax.x - areaWorldSpaceMin.x,
            areaWorldSpaceMax.y - areaWorldSpaceMin.y);

        // The margin grows with the shorter side: a 200x50 pixel area at scale 0.3 gets 15 pixels
        // on each side, giving 230x80, which is about 0.12 of the width on a 1920 pixel wide
        // screen.
        var additionalEyetrackingMargin = Mathf.Min(viewport.width, viewport.height) * additionalEyetrackingMarginScale;

        // Dividing by the screen size turns pixels into 0..1 viewport fractions, which can fall
        // outside that range once the margin is added.
        return new Rect((viewport.position.x - additionalEyetrackingMargin) / Screen.width,
            (viewport.position.y - additionalEyetrackingMargin) / Screen.height,
            (viewport.width + additionalEyetrackingMargin * 2) / Screen.width,
            (viewport.height + additionalEyetrackingMargin * 2) / Screen.height);
    }


    /// <summary>
    /// Calculate TextMeshPro viewport bounds
    /// </summary>
    /// <param name="objects">GameObjects holding TextMeshPro component to use in bounds calculation</param>
    /// <returns>Viewport space rect</returns>
    /// <exception cref="ArgumentException">If no objects were passed in</exception>
    public static Rect CalculateCompositeBounds(params GameObject[] objects)
    {
        if (objects.Length == 0)
        {
            throw new ArgumentException("params GameObject objects missing");
        }

        // pick smallest min values and largest max values
        var worldSpaceMin = Vector2.one * float.MaxValue;
        var worldSpaceMax = Vector2.zero;

        foreach (var obj in objects)
        {
            var bounds = ToScreenBounds(obj.transform, obj.GetComponent<TextMeshPro>().bounds);
            if (bounds.min.x < worldSpaceMin.x)
            {
                worldSpaceMin.x = bounds.min.x;
            }

            if (bounds.min.y < worldSpaceMin.y)
            {
                worldSpaceMin.y = bounds.min.y;
            }

            if (bounds.max.x > worldSpaceMax.x)
            {
                worldSpaceMax.x = bounds.max.x;
            }

            if (bounds.max.y > worldSpaceMax.y)
            {
                worldSpaceMax.y = bounds.max.y;
            }
        }

        // This static method has no instance field to read, so it uses a fixed margin scale of
        // 0.3.
        return CalculateViewportBounds(0.3f, worldSpaceMin, worldSpaceMax);
    }
}
