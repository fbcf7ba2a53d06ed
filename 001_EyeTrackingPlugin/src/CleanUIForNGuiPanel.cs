/*
 * Fades one NGUI panel as a whole rather than its separate widgets. UIPanel replaces UIWidget as
 * the element type, and opacity goes only to the panel's alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class CleanUIForNGuiPanel : CleanUIForNGui {
    protected override IEnumerable<Type> ElementTypes { get; }
    protected override void SetElementOpacity(Component el, float opacity) {
        var uiPanel = el as UIPanel;
        uiPanel.alpha = opacity;
    }

    protected override void Init() {
        // Ensures the object has a UIPanel, adding one when it is absent, so that a panel exists
        // for SetElementOpacity to cast to.
        var panel = GetComponent<UIPanel>();
        if (panel == null) {
            gameObject.AddComponent<UIPanel>();
        }

        this.AffectChildren = false;
    }

    public CleanUIForNGuiPanel() {
        var types = new List<Type>();
        types.Add(typeof(UIPanel));
        this.ElementTypes = types;
    }
}
