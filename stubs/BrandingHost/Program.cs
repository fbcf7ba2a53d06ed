// Stand-in for the eye-tracking engine's settings program, in the part it plays for a branding plug-in:
// it loads the plug-in by path, finds its IBranding, reads its configuration and prints it.
// The framework comes in two shapes under the same names (setting-default pairs and feature lists, or
// Initialize and settings modules); the plug-in's own copy of it is loaded beside it, and its members
// are called through the plug-in's interfaces by name, so one host reads both.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BrandingHost
{
    public static class Program
    {
        private const string Framework = "Tobii.EyeX.Branding.Framework.";

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: BrandingHost <path-to-branding.dll>");
                return 2;
            }

            var assembly = Assembly.LoadFrom(args[0]);
            var brandingType = assembly.GetExportedTypes().FirstOrDefault(t => t.GetInterface(Framework + "IBranding") != null);
            if (brandingType == null)
            {
                Console.Error.WriteLine("no IBranding in " + args[0]);
                return 1;
            }

            var branding = Activator.CreateInstance(brandingType);
            var configuration = Call(branding, "IBranding", "GetBrandingConfiguration");
            Console.WriteLine("Branding: " + brandingType.FullName);
            var configurationType = configuration.GetType().GetInterface(Framework + "IBrandingConfiguration");
            foreach (var method in configurationType.GetMethods())
            {
                if (method.Name == "Initialize")
                {
                    // The host gives its context here; the plug-ins read nothing from it.
                    method.Invoke(configuration, new object[] { null });
                    continue;
                }

                Print(method.Name.Substring(3), method.Invoke(configuration, null));
            }

            return 0;
        }

        private static object Call(object target, string interfaceName, string methodName)
        {
            return target.GetType().GetInterface(Framework + interfaceName).GetMethod(methodName).Invoke(target, null);
        }

        private static void Print(string name, object value)
        {
            if (value == null)
            {
                Console.WriteLine(name + ": null");
                return;
            }

            var items = ((IEnumerable)value).Cast<object>().ToList();
            Console.WriteLine(name + " (" + items.Count + "):");
            foreach (var item in items)
            {
                Console.WriteLine("  " + Describe(item));
            }
        }

        private static string Describe(object item)
        {
            // Setting defaults and constraints come as key-value pairs; modules as types; features as enum values.
            var itemType = item.GetType();
            if (itemType.IsGenericType && itemType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                return itemType.GetProperty("Key").GetValue(item) + " = " + itemType.GetProperty("Value").GetValue(item);
            }

            return item.ToString();
        }
    }
}
