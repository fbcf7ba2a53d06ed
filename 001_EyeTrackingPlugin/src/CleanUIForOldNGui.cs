/*
 * Adapts the CleanUI base to NGUI by reporting UIWidget as its one element type and fading each
 * such widget to a given opacity.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CleanUIForOldNGui : CleanUI
{
    protected override IEnumerable<Type> ElementTypes { get; }

    public CleanUIForOldNGui()
    {
        var types = new List<Type>();
        types.Add(typeof(UIWidget));
        ElementTypes = types;
    }

    protected override void SetElementOpacity(Component el, float opacity) {
        var widget = el as UIWidget;
        widget.alpha = opacity;
        // Keeps the widget's current RGB and puts the same opacity into the color's alpha channel
        // as well.
        widget.color = new Color(widget.color.r, widget.color.g, widget.color.b, opacity);
    }

    protected override Rect GetViewportBounds()
    {
        return new Rect();
    }
}
