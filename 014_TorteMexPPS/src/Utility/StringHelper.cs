/*
 * Extension method that reports whether a string's first character, compared in lower case, is one
 * of a, e, i, o or u; y does not count.
 */
using System;
using System.Linq;

namespace TorteMex.PPS.Utility
{
    public static class StringHelper
    {
        public static bool StartsWithAVowel(this string inputString)
        {
            char[] vowels = new char[] { 'e', 'a', 'o', 'i', 'u' };

            bool startsWithAVowel = false;

            // we only need to check the first character in this 
            // use case
            var firstCharIndex = 0;

            // Null or empty input throws before the first character is read.
            if (inputString == null) { throw new ArgumentNullException("inputString"); }
            if (inputString == string.Empty) { throw new ArgumentException("inputString cannot be empty"); }

            startsWithAVowel = vowels.Any(c => c == inputString.ToLower()[firstCharIndex]);

            return startsWithAVowel;
        }
    }
}
