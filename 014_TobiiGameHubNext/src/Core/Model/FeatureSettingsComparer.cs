/*
 * Compares FeatureSettings by ordinary equality, except that hotkeys that IsSameHotkeyCombination
 * reports as the same combination count as equal. Equals copies x's hotkey into a copy of y when
 * the combinations match, then lets the normal comparison decide. GetHashCode clears those same
 * hotkeys before hashing, so the hash ignores them in the same way Equals does.
 */
using AbreVinci.Embryo.Core;
using System.Collections.Generic;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Model;

public class FeatureSettingsComparer : IEqualityComparer<FeatureSettings>
{
    public bool Equals(FeatureSettings x, FeatureSettings y)
    {
        // This returns early when both are null or when == already reports them equal.
        if (x == y) { return true; }
        if (x == null) { return false; }
        if (y == null) { return false; }

        // Both Center values must be non-null and match. Otherwise y is kept as is, and any
        // difference in Center makes the result unequal.
        if (x is FeatureSettings.UnityCenterAtGaze xUnityCenterAtGaze && xUnityCenterAtGaze.Center != null && y is FeatureSettings.UnityCenterAtGaze yUnityCenterAtGaze && yUnityCenterAtGaze.Center != null && xUnityCenterAtGaze.Center.IsSameHotkeyCombination(yUnityCenterAtGaze.Center))
        {
            // The with expression makes a copy, so the caller's object is never changed.
            y = yUnityCenterAtGaze with { Center = xUnityCenterAtGaze.Center };
        }
        else if (x is FeatureSettings.ExtendedView xExtendedView && y is FeatureSettings.ExtendedView yExtendedView)
        {
            // Each hotkey is aligned on its own. For example, a matching EnableDisableHotkey with
            // a different ResetViewHotkey still gives unequal values.
            if (xExtendedView.EnableDisableHotkey != null && yExtendedView.EnableDisableHotkey != null && xExtendedView.EnableDisableHotkey.IsSameHotkeyCombination(yExtendedView.EnableDisableHotkey))
            {
                yExtendedView = yExtendedView with { EnableDisableHotkey = xExtendedView.EnableDisableHotkey };
            }
            if (xExtendedView.ResetViewHotkey != null && yExtendedView.ResetViewHotkey != null && xExtendedView.ResetViewHotkey.IsSameHotkeyCombination(yExtendedView.ResetViewHotkey))
            {
                yExtendedView = yExtendedView with { ResetViewHotkey = xExtendedView.ResetViewHotkey };
            }
            y = yExtendedView;
        }

        // After alignment, only the non-hotkey members and any hotkeys that did not match can
        // differ.
        return x.Equals(y);
    }

    public int GetHashCode(FeatureSettings obj)
    {
        // Hotkeys are left out of the hash so that values equal under this comparer hash alike.
        if (obj is FeatureSettings.UnityCenterAtGaze unityCenterAtGaze) { return (unityCenterAtGaze with { Center = null }).GetHashCode(); }
        // Clearing both hotkeys makes values that differ only in hotkeys hash alike.
        if (obj is FeatureSettings.ExtendedView extendedView) { return (extendedView with { EnableDisableHotkey = null, ResetViewHotkey = null }).GetHashCode(); }
        return obj.GetHashCode();
    }
}
