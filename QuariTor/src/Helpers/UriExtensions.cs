using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariTor.Helpers
{
    public static class UriExtensions
    {
        /// <summary>
        /// The query's values by name, unescaped. Example: "?rt=a%2Bb&email=x" gives rt "a+b" and
        /// email "x".
        /// </summary>
        public static Dictionary<string, string> ParseQuery(this Uri uri)
        {
            return uri.Query.TrimStart('?')
                .Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .GroupBy(pair => Uri.UnescapeDataString(pair[0]))
                .ToDictionary(group => group.Key, group => Uri.UnescapeDataString(group.First().ElementAtOrDefault(1) ?? ""));
        }
    }
}
