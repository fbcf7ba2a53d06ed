/*
 * String helpers for emptiness checks, a Contains that takes a comparison mode, and parsing into
 * class types or nullable structs through reflection. Parsing looks up a public static TryParse on
 * the target type and stores the MethodInfo in a cache keyed by type and parameter count. It
 * invokes the method with an out slot in an argument array and reads the parsed value back from
 * that slot. Enums skip reflection and use Enum.TryParse, ignoring case. A missing TryParse
 * overload raises the nested ParseToNullableException instead of returning null.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Keyed by type and parameter count, so a type's two-parameter and four-parameter TryParse
        /// overloads get separate entries.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, int>, MethodInfo> MethodInfoCache = new ConcurrentDictionary<Tuple<Type, int>, MethodInfo>();

        private static MethodInfo GetTryParseMethod(Type type)
        {
            // Builds the (string, out T) signature; MakeByRefType gives the by-reference type that
            // an out parameter has.
            return GetTryParseMethod(type, new[] { typeof(string), type.MakeByRefType() });
        }

        private static MethodInfo GetTryParseMethod(Type type, Type[] parameterTypes)
        {
            // GetMethod with an exact parameter list matches only public methods with those types;
            // null means the type has no such overload.
            var method = type.GetMethod("TryParse", parameterTypes);

            if (method.IsNull())
            {
                throw new ParseToNullableException($"Could not find TryParse({string.Join(",", parameterTypes.Select(parameterType => parameterType.Name))}) on type {type.FullName}.");
            }

            // GetOrAdd returns the entry already stored under this key, or otherwise stores and
            // returns the method just found.
            return MethodInfoCache.GetOrAdd(Tuple.Create(type, parameterTypes.Length), method);
        }

        public static bool IsEmpty(this string @this)
        {
            // Throws NullReferenceException on null, unlike the null-tolerant checks below.
            return @this.Length == 0;
        }

        [ContractAnnotation("null=>true")]
        public static bool IsNullOrEmpty(this string @this)
        {
            return string.IsNullOrEmpty(@this);
        }

        [ContractAnnotation("null=>false")]
        public static bool IsNotNullAndNotEmpty(this string @this)
        {
            return !string.IsNullOrEmpty(@this);
        }

        [ContractAnnotation("null=>true")]
        public static bool IsNullOrWhiteSpace(this string @this)
        {
            return string.IsNullOrWhiteSpace(@this);
        }

        [ContractAnnotation("null=>false")]
        public static bool IsNotNullAndNotWhitespace(this string @this)
        {
            return !string.IsNullOrWhiteSpace(@this);
        }

        public static bool Contains(this string @this, string substring, StringComparison stringComparison)
        {
            // For null @this the comparison becomes null >= 0, which is false. A null substring
            // makes IndexOf throw ArgumentNullException.
            return @this?.IndexOf(substring, stringComparison) >= 0;
        }

        public static T ParseOrDefault<T>(this string @this) where T : class
        {
            // Null or empty input returns null without any reflection.
            if (!@this.IsNullOrEmpty())
            {
                // Throws ParseToNullableException if T has no public TryParse(string, out T).
                var tryParseMethod = GetTryParseMethod(typeof(T));

                if (tryParseMethod.IsNotNull())
                {
                    // The null second slot is the out argument, and Invoke writes the parsed value
                    // back into this array.
                    var tryParseMethodParameters = new object[] { @this, null };
                    var parseWasSuccessful = (bool)tryParseMethod.Invoke(null, tryParseMethodParameters);

                    if (parseWasSuccessful)
                    {
                        return (T)tryParseMethodParameters[1];
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Uses the TryParse(string, out T) overload, with no number style or format provider.
        /// </summary>
        public static T? ParseToNullable<T>(this string @this) where T : struct
        {
            return @this.ParseToNullable<T>(null, null);
        }

        public static T? ParseToNullable<T>(this string @this, NumberStyles numberStyle, IFormatProvider formatProvider) where T : struct
        {
            // A non-null style is what makes the private overload choose the four-argument
            // TryParse.
            var numberStyles = new NumberStyles?(numberStyle);
            return @this.ParseToNullable<T>(numberStyles, formatProvider);
        }

        private static T? ParseToNullable<T>(this string @this, NumberStyles? numberStyle, IFormatProvider formatProvider) where T : struct
        {
            // Null, empty or whitespace-only input returns null without reflection.
            if (@this.IsNotNullAndNotWhitespace())
            {
                var type = typeof(T);

                if (type.IsEnum)
                {
                    // Enums have no static TryParse of their own, so they take this path; matching
                    // ignores case and ignores any style or provider passed in, so "red" parses to
                    // a member named Red.
                    if (!Enum.TryParse(@this, true, out T value1))
                    {
                        return null;
                    }

                    return value1;
                }

                MethodInfo tryParseMethod;
                List<object> tryParseMethodParameters;

                if (numberStyle != null)
                {
                    // Signature TryParse(string, NumberStyles, IFormatProvider, out T), which
                    // numeric types such as int and double provide.
                    tryParseMethod = GetTryParseMethod(type, new[] {typeof(string), typeof(NumberStyles), typeof(IFormatProvider), type.MakeByRefType()});
                    // The out slot is not added here; InvokeTryParseMethod appends it.
                    tryParseMethodParameters = new List<object> { @this, numberStyle, formatProvider };
                }
                else
                {
                    tryParseMethod = GetTryParseMethod(type, new[] {typeof(string), type.MakeByRefType()});
                    tryParseMethodParameters = new List<object> { @this };
                }

                return InvokeTryParseMethod<T>(tryParseMethod, tryParseMethodParameters);
            }

            return null;
        }

        private static T? InvokeTryParseMethod<T>(MethodInfo tryParseMethod, List<object> tryParseMethodParameters) where T : struct
        {
            // Appends default(T) as the out slot; TryParse overwrites it.
            tryParseMethodParameters.Add(default(T));
            // Invoke writes out arguments into the array it is given, so this array is kept and
            // read afterwards.
            var tryParseMethodParametersArray = tryParseMethodParameters.ToArray();
            var parseWasSuccessful = (bool) tryParseMethod.Invoke(null, tryParseMethodParametersArray);

            if (parseWasSuccessful)
            {
                // The out value is the last element because every signature built above ends with
                // the by-ref T.
                return (T) tryParseMethodParametersArray.Last();
            }

            return null;
        }

        /// <summary>
        /// Raised when the target type lacks the requested TryParse overload; the protected
        /// constructor supports serialization.
        /// </summary>
        public class ParseToNullableException : Exception
        {
            public ParseToNullableException()
            {
            }

            public ParseToNullableException(string message) : base(message)
            {
            }

            public ParseToNullableException(string message, Exception innerException) : base(message, innerException)
            {
            }

            protected ParseToNullableException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
        }
    }
}
