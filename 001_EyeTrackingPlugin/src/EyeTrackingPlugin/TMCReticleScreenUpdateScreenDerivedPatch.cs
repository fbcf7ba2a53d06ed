/*
 * Harmony postfix on TMCReticleScreen.UpdateScreenDerived that adds the screen's private reticle
 * canvas to the Canvases list of the world camera's ExtendedViewFirstPerson component, looked up
 * afresh on every call.
 */
using System;
using UnityEngine;
using Harmony;
using PluginUtilities;

namespace EyeTrackingPlugin
{
  [HarmonyPatch(typeof(TMCReticleScreen))]
  [HarmonyPatch("UpdateScreenDerived")]
  public class TMCReticleScreenUpdateScreenDerivedPatch
  {
    public static bool Prefix(TMCReticleScreen __instance)
    {
      return true;
    }

    public static void Postfix(TMCReticleScreen __instance)
    {
      var extendedViewFirstPerson = WorldManager.s_worldCamera?.GetComponent<ExtendedViewFirstPerson>();
      var m_reticleCanvasInstance = Utils.GetPrivateField<Canvas>(__instance, "m_reticleCanvasInstance");
      if (extendedViewFirstPerson != null && m_reticleCanvasInstance != null)
      {
        // The check keeps each canvas in the list only once, since this runs on every screen
        // update.
        if (!extendedViewFirstPerson.Canvases.Contains(m_reticleCanvasInstance))
        {
          extendedViewFirstPerson.Canvases.Add(m_reticleCanvasInstance);
        }
      }
    }
  }
}
