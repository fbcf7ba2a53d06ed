/*
 * Harmony patch that, after each InternetBastardUI.LateUpdate, points the UI's private m_mainCam
 * at the extended-view camera of the world camera's ExtendedViewFirstPerson component.
 */
using Harmony;
using PluginUtilities;

namespace EyeTrackingPlugin
{
  [HarmonyPatch(typeof(InternetBastardUI))]
  [HarmonyPatch("LateUpdate")]
  public class InternetBastardUIStartPatch
  {
    private static ExtendedViewFirstPerson _extendedViewFirstPerson;
    private static ExtendedViewFirstPerson ExtendedViewFirstPerson {
      get {
        // A null lookup is stored but not trusted, so the search repeats on later calls until the
        // component appears.
        if (_extendedViewFirstPerson == null)
        {
          return _extendedViewFirstPerson =  WorldManager.s_worldCamera?.GetComponent<ExtendedViewFirstPerson>();
        }
        else
        {
          return _extendedViewFirstPerson;
        }
      }
    }
    public static bool Prefix(InternetBastardUI __instance)
    {
      return true;
    }

    public static void Postfix(InternetBastardUI __instance)
    {
      if (ExtendedViewFirstPerson != null)
      {
        Utils.SetPrivateField(__instance, "m_mainCam", ExtendedViewFirstPerson.CameraWithExtendedView);
      }
    }
  }
}
