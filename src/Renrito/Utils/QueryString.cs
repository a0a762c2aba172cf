/*
 * Builds and parses URL query strings as string dictionaries. Join writes key=value pairs
 * separated by '&' without escaping, and Build puts the URL and '?' in front. Parse strips a
 * leading http or https address up to its first '?' and splits the rest back into pairs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Renrito.Utils
{
    public class QueryString
    {
        /// <summary>
        /// The lazy match stops at the first '?'. A string that doesn't match is left unchanged and
        /// is parsed whole as a query.
        /// </summary>
        private const string urlPattern = @"^https?:\/\/.+\/.*?\?";

        public static string Build(string url, Dictionary<string, string> queries)
        {
            return url + "?" + Join(queries);
        }

        public static string Join(Dictionary<string, string> queries)
        {
            string result = string.Empty;
            foreach (KeyValuePair<string, string> item in queries)
                result += item.Key + "=" + item.Value + "&";
            if (result.Length == 0)
                return result;
            // This drops the trailing '&'; e.g. {a:1, b:2} yields "a=1&b=2", and an empty
            // dictionary yields an empty string.
            return result.Substring(0, result.Length - 1);
        }

        public static Dictionary<string, string> Parse(string url)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string stripUrl = Regex.Replace(url, urlPattern, string.Empty);
            // "&amp;" is listed before "&" so HTML-escaped separators split too, and empty pieces
            // from "&&" are skipped.
            string[] queries = stripUrl.Split(new string[] { "&amp;", "&" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string query in queries)
            {
                // Split at the first '=' only, so a value keeps its own '='.
                string[] pairs = query.Split(new char[] { '=' }, 2);
                // A part without '=' is a flag with an empty value; a repeated key keeps its last value.
                result[pairs[0]] = pairs.Length > 1 ? pairs[1] : string.Empty;
            }
            return result;
        }
    }
}
