/*
 * Reads the text of an assembly's GuidAttribute, including inherited ones, and parses it into a
 * Guid. It throws when the attribute is missing or its text is empty.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class AssemblyExtensions
    {
        public static Guid GetAssemblyGuid(this Assembly assembly)
        {
            var attribute = assembly.GetCustomAttributes(typeof(GuidAttribute), true).SingleOrDefault() as GuidAttribute;
            var guid = attribute?.Value;

            if (guid.IsNullOrEmpty())
            {
                throw new Exception("Unable to retrieve a valid assembly GUID.");
            }

            // Throws FormatException when the attribute text is not in a GUID format.
            return new Guid(guid);
        }
    }
}
