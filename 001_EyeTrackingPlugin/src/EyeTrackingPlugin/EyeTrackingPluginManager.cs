/*
 * Uses Harmony to add an extra view offset from EyeTrackingPluginManager to the follow camera. The
 * transpiler on CharacterFollowCam.Update finds the IL that reads the "cam_x" and "cam_y" inputs,
 * scales them and adds them to a running value. Right after that add, it inserts a call to
 * extendedViewYaw or extendedViewPitch and a second add. The prefix and postfix on Moving's
 * FixedUpdate turn the camera manager's transform by minus the ExtendedViewThirdPerson yaw before
 * the original runs, then by plus that yaw afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using Harmony;
using System.Reflection;

namespace EyeTrackingPlugin;

[HarmonyPatch(typeof(CharacterFollowCam))]
[HarmonyPatch("Update")]
class CharacterFollowCamUpdatePatch
{
    static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        // The instructions are copied into a list so new ones can be inserted by index.
        var codes = new List<CodeInstruction>(instructions);

        // Find the instruction that loads cam_x
        CodeInstruction camXInstruction = codes.FirstOrDefault(code => code?.operand == (object)"cam_x" && code?.opcode == OpCodes.Ldstr);
        if (camXInstruction != null)
        {
            // The pattern is checked only at the first "cam_x" load; if the opcodes there differ,
            // the yaw is not added.
            int index = codes.IndexOf(camXInstruction);
            // Check if the instructions match the expected order
            if (index + 5 < codes.Count &&
                codes[index + 1].opcode == OpCodes.Ldc_I4_0 &&
                codes[index + 2].opcode == OpCodes.Callvirt &&
                codes[index + 3].opcode == OpCodes.Ldc_R4 &&
                codes[index + 4].opcode == OpCodes.Mul &&
                codes[index + 5].opcode == OpCodes.Add)
            {
                // After the Add at index+5, the stack holds the updated sum. The call pushes the
                // yaw and the extra Add folds it in: base + input*k becomes base + input*k + yaw.
                List<CodeInstruction> instructionsToInsert = [];
                MethodInfo extendedViewYawMethod = typeof(EyeTrackingPluginManager).GetMethod("extendedViewYaw", BindingFlags.Public | BindingFlags.Static);
                instructionsToInsert.Add(new CodeInstruction(OpCodes.Call, extendedViewYawMethod));
                instructionsToInsert.Add(new CodeInstruction(OpCodes.Add, null));
                // Inserting the instructions to add the extended view yaw
                codes.InsertRange(index + 6, instructionsToInsert);
            }
        }

        // The pitch sequence has an extra Neg after the input read, so its Add sits one slot later
        // and the insert goes at index+7.
        CodeInstruction camYInstruction = codes.FirstOrDefault(code => code?.operand == (object)"cam_y" && code?.opcode == OpCodes.Ldstr);
        if (camYInstruction != null)
        {
            int index = codes.IndexOf(camYInstruction);
            // Check if the instructions match the expected order
            if (index + 6 < codes.Count &&
                codes[index + 1].opcode == OpCodes.Ldc_I4_0 &&
                codes[index + 2].opcode == OpCodes.Callvirt &&
                codes[index + 3].opcode == OpCodes.Neg &&
                codes[index + 4].opcode == OpCodes.Ldc_R4 &&
                codes[index + 5].opcode == OpCodes.Mul &&
                codes[index + 6].opcode == OpCodes.Add)
            {
                List<CodeInstruction> instructionsToInsert = [];
                MethodInfo extendedViewPitchMethod = typeof(EyeTrackingPluginManager).GetMethod("extendedViewPitch", BindingFlags.Public | BindingFlags.Static);
                instructionsToInsert.Add(new CodeInstruction(OpCodes.Call, extendedViewPitchMethod));
                instructionsToInsert.Add(new CodeInstruction(OpCodes.Add, null));
                // Inserting the instructions to add the extended view pitch
                codes.InsertRange(index + 7, instructionsToInsert);

            }
        }

        return codes.AsEnumerable();
    }
}

[HarmonyPatch(typeof(Moving))]
[HarmonyPatch("ICheapState.FixedUpdate")]
class MovingFixedUpdatePatch
{
    public static bool Prefix(Moving __instance)
    {
        // If there is no CameraManager instance or no ExtendedViewThirdPerson component, nothing
        // is rotated.
        ExtendedViewThirdPerson extendedViewThirdPerson = PandoraSingleton<CameraManager>.Instance?.GetComponent<ExtendedViewThirdPerson>();
        if (extendedViewThirdPerson != null)
        {
            ((Component)((MissionManager)PandoraSingleton<MissionManager>.Instance).CamManager).transform.Rotate(
                   0f,
                   -extendedViewThirdPerson.Yaw,
                   0f
            );
        }
        // Returning true lets the original FixedUpdate run after the offset is removed.
        return true;
    }

    /// <summary>
    /// Rotating by the positive yaw here reverses the prefix's rotation once the original method
    /// has finished.
    /// </summary>
    public static void Postfix(Moving __instance)
    {
        ExtendedViewThirdPerson extendedViewThirdPerson = PandoraSingleton<CameraManager>.Instance?.GetComponent<ExtendedViewThirdPerson>();
        if (extendedViewThirdPerson != null)
        {
            ((Component)((MissionManager)PandoraSingleton<MissionManager>.Instance).CamManager).transform.Rotate(
                0f,
                extendedViewThirdPerson.Yaw,
                0f
            );
        }
    }
}
