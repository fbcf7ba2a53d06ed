/*
 * Converts a string to the dash-separated lowercase hex of its UTF-8 bytes, and back.
 */
using System;
using System.Linq;
using System.Text;

namespace Tobii.GameHub.Extensions
{
   public static class StringEncodingExtensions
   {
      public static string ToHexString(this string str)
      {
         // Example: "Hi" gives 48-69, and an empty string gives an empty result.
         return string.Join("-", Encoding.UTF8.GetBytes(str).Select(b => b.ToString("x2")));
      }

      public static string FromHexString(this string hex)
      {
         // Empty parts are dropped, so stray or trailing dashes are accepted.
         return Encoding.UTF8.GetString(hex.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries).Select(s => byte.Parse(s, System.Globalization.NumberStyles.HexNumber)).ToArray());
      }
   }
}
