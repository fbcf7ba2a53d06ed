// Stand-in for Harmony 1.x (namespace Harmony): the attributes, CodeInstruction and HarmonyInstance the plug-in uses,
// handing the patching on to Lib.Harmony 2.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Harmony
{
    /// <summary>Read by Lib.Harmony as its own attribute (it takes any direct HarmonyAttribute subclass's info).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class HarmonyPatch : HarmonyLib.HarmonyAttribute
    {
        public HarmonyPatch(Type type)
        {
            info.declaringType = type;
        }

        public HarmonyPatch(string methodName)
        {
            info.methodName = methodName;
        }

        public HarmonyPatch(Type type, string methodName)
        {
            info.declaringType = type;
            info.methodName = methodName;
        }
    }

    /// <summary>One IL instruction as a Harmony 1 transpiler sees it; Lib.Harmony converts to and from its own by field name.</summary>
    public class CodeInstruction
    {
        public OpCode opcode;
        public object operand;
        public List<Label> labels = new List<Label>();
        public List<HarmonyLib.ExceptionBlock> blocks = new List<HarmonyLib.ExceptionBlock>();

        public CodeInstruction(OpCode opcode, object operand = null)
        {
            this.opcode = opcode;
            this.operand = operand;
        }

        public override string ToString() => opcode + " " + operand;
    }

    public class HarmonyInstance
    {
        private readonly HarmonyLib.Harmony _harmony;

        private HarmonyInstance(string id)
        {
            _harmony = new HarmonyLib.Harmony(id);
        }

        public static HarmonyInstance Create(string id) => new HarmonyInstance(id);

        public void PatchAll(Assembly assembly) => _harmony.PatchAll(assembly);
    }
}
