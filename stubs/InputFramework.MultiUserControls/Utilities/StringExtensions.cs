// Working replacement for the input framework's string helpers.
using System.IO;

namespace InputFramework.MultiUserControls.Utilities
{
    public static class StringExtensions
    {
        public static bool IsPathToExistingFile(this string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Returns the longest string that occurs in both strings (the first one found in <paramref name="a"/>),
        /// or an empty string when they share no character. Case-sensitive.
        /// </summary>
        public static string LongestCommonSubstring(this string a, string b)
        {
            // lengths[j] = length of the common suffix of a[..i] and b[..j] (one row of the usual table).
            var lengths = new int[b.Length + 1];
            int bestLength = 0, bestEnd = 0;
            for (int i = 1; i <= a.Length; i++)
            {
                for (int j = b.Length; j >= 1; j--)
                {
                    lengths[j] = a[i - 1] == b[j - 1] ? lengths[j - 1] + 1 : 0;
                    if (lengths[j] > bestLength)
                    {
                        bestLength = lengths[j];
                        bestEnd = i;
                    }
                }
            }
            return a.Substring(bestEnd - bestLength, bestLength);
        }
    }
}
