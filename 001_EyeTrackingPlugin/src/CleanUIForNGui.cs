/*
 * Adapts the CleanUI base to NGUI widgets. It registers UIWidget as the element type and fades
 * each widget by writing the opacity into its final alpha, its alpha and its color's alpha,
 * keeping the RGB values.
 */
using System;
using System.Collections.Generic;
using Rect = UnityEngine.Rect;

public class CleanUIForNGui : CleanUI {
    protected override IEnumerable<Type> ElementTypes { get; }
    protected override void SetElementOpacity(UnityEngine.Component el, float opacity) {
        var uiwidget = el as UIWidget;
        uiwidget.finalAlpha = opacity;
        uiwidget.alpha = opacity;
        uiwidget.color = new UnityEngine.Color(uiwidget.color.r, uiwidget.color.g, uiwidget.color.b, opacity);
    }

    protected override Rect GetViewportBounds() {
        return new Rect(0, 0, 0, 0);
    }

    /// <summary>
    /// ElementTypes is get-only, so the constructor is the only place it can be assigned.
    /// </summary>
    public CleanUIForNGui() {
        var types = new List<Type>();
        types.Add(typeof(UIWidget));
        this.ElementTypes = types;
    }
}
