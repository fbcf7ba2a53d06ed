/*
 * Copies a NameValueCollection into a dictionary. The indexer joins several values under one key
 * with commas, and a null key makes ToDictionary throw.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class NameValueCollectionExtensions
    {
        public static IDictionary<string, string> ToDictionary(this NameValueCollection nameValueCollection)
        {
            return nameValueCollection.AllKeys
                .ToDictionary(key => key, key => nameValueCollection[key]);
        }
    }
}
