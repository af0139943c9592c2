/*
 * Masks a string with one repeated character while keeping its length; null or empty input gives
 * an empty string.
 */
namespace Analitico.Extensions
{
    internal static class String
    {
        public static string ReplaceAllChars(this string input, string replaceChar = "*")
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            if (string.IsNullOrEmpty(replaceChar))
                replaceChar = "*";

            char[] replaced = new char[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                // Only the first character of replaceChar is used, so "abc" with "#$" gives "###".
                replaced[i] = replaceChar[0];
            }
            return new string(replaced);
        }
    }
}
