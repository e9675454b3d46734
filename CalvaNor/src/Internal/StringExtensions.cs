/*
 * Static string extension methods that cut off leading parts, compare strings with or without
 * case, measure and test common beginnings and endings, and pick strings from a list by how far
 * they share a beginning. The classes keep no state, so the methods can be called in any order.
 * When ignoreCase is set, characters are compared one by one after Char.ToLowerInvariant. The
 * equality, prefix and suffix methods treat null like an empty string. IndexOf builds on IsEqual,
 * and both GetString_WithLongestCommonBeginning overloads build on the HasSameBeginning overload
 * that reports the common length. Most methods catch any exception and rethrow a plain Exception
 * that carries the method name and keeps the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CalvaNor.Base;

namespace CalvaNor.Internal
{
	/// <summary>
	/// Holds only static extension methods and no fields.
	/// </summary>
	public static class StringExtensions
	{

        #region "Beginning parts"

        public static string FirstPart_With3Dots(this string str, int count)
        {
            // A null string or a count below 1 yields an empty string, never null, so the result
            // can be concatenated without checks.
            if (str == null || count < 1) { return string.Empty; }

            // A string shorter than count is returned whole and without dots. For example, "abc"
            // with count 5 stays "abc".
            if (str.Length < count) { return str; }

            // Otherwise exactly count characters are kept and "..." is appended, so "abcdef" with
            // count 3 becomes "abc...".
            return str.Substring(0, count) + "...";
        }

        public static string FirstPart_Without3Dots(this string str, int count)
        {
            // Same guards as FirstPart_With3Dots, so the two methods only differ in the appended
            // dots.
            if (str == null || count < 1) { return string.Empty; }

            if (str.Length < count) { return str; }

            return str.Substring(0, count);
        }

        #endregion
        #region "Equal"

        /// <summary>
        /// Compares only the overlapping part of the two strings, so a string equals every string
        /// it is a prefix of. The last flag chooses between invariant and current-culture
        /// lowercasing, and it only matters when ignoreCase is true.
        /// </summary>
        public static bool IsEqual_IgnoringDiffentLengths(this string s1, string s2, bool ignoreCase = false, bool ifCaseIgnored_compareInvariant = false)
        {
            bool isEmpty1 = String.IsNullOrEmpty(s1),
                 isEmpty2 = String.IsNullOrEmpty(s2);

            // Null and empty count as the same here, so null and "" compare equal.
            if (isEmpty1 && isEmpty2) { return true; }
            // Exactly one empty input is unequal, even though an empty string is trivially a
            // prefix of anything. Without this check the loop would run zero times and return
            // true.
            if (isEmpty1 ||  isEmpty2) { return false; }


            int length = s1.Length;
            // The loop bound is the shorter length, so the extra tail of the longer string is
            // never looked at. For example, "abc" against "abcdef" checks three characters and
            // returns true.
            if (s2.Length < length) { length = s2.Length; }



            for (int i = 0; i < length; i++)
            {
                char c1 = s1[i],
                     c2 = s2[i];

                if (ignoreCase)
                {
                    if (ifCaseIgnored_compareInvariant)
                    {
                        // Invariant lowercasing gives the same result on every machine.
                        c1 = Char.ToLowerInvariant(c1);
                        c2 = Char.ToLowerInvariant(c2);
                    }
                    else
                    { 
                        // Char.ToLower uses the current culture, so the outcome can depend on the
                        // thread's culture settings.
                        c1 = Char.ToLower(c1);
                        c2 = Char.ToLower(c2);
                    }
                }

                if (c1 != c2) { return false; }
            }



            return true;
        }
        
        /// <summary>
        /// Returns the zero-based position of the first occurrence of searchString, or -1. When
        /// ignoreCase is true, each candidate window is compared through IsEqual with invariant
        /// lowercasing.
        /// </summary>
        public static int IndexOf(this string largeString, string searchString, bool ignoreCase)
        {
            try
            {
                // Null, empty and whitespace-only inputs are rejected. The catch below wraps this
                // ArgumentException in a plain Exception, so callers must look at InnerException
                // to tell it apart.
                if (String.IsNullOrWhiteSpace(largeString)) { throw new ArgumentException("Large string is empty."); }
                if (String.IsNullOrWhiteSpace(searchString)) { throw new ArgumentException("Search string is empty."); }

                int totalLength = largeString.Length,
                    searchStrLength = searchString.Length;

                for (int i = 0; i < totalLength; i++)
                {
                    // Stops once the remaining tail is shorter than the search string, which keeps
                    // Substring in range. For "Hello" and "lo", the last window checked starts at
                    // 3.
                    if (i + searchStrLength > totalLength) { break; }

                    // A new substring is allocated for every start position and then compared as a
                    // whole. For example, "Hello" searched for "LL" with ignoreCase matches at 2.
                    string currSubstr = largeString.Substring(i, searchStrLength);

                    if (IsEqual(currSubstr, searchString, ignoreCase)) { return i; }
                }

                return -1;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.IndexOf error: ", exc); }
        }

        /// <summary>
        /// Exact-length equality that treats null like "", so null equals "". With ignoreCase, each
        /// character pair is compared after Char.ToLowerInvariant.
        /// </summary>
        public static bool IsEqual(this string s1, string s2, bool ignoreCase)
        {
            try
            {
                string str1 = s1 ?? string.Empty,
                       str2 = s2 ?? string.Empty;

                int len1 = str1.Length,
                    len2 = str2.Length;

                // Different lengths fail at once, unlike IsEqual_IgnoringDiffentLengths, so "abc"
                // and "abcd" are unequal here.
                if (len1 != len2) { return false; }

                if (ignoreCase)
                {
                    for (int i = 0; i < len1; i++)
                    {
                        char c1 = str1[i],
                             c2 = str2[i];

                        char cMin1 = Char.ToLowerInvariant(c1),
                             cMin2 = Char.ToLowerInvariant(c2);

                        if (cMin1 != cMin2) { return false; }
                    }

                    return true;
                }

                for (int i = 0; i < len1; i++)
                {
                    char c1 = str1[i],
                         c2 = str2[i];

                    if (c1 != c2) { return false; }
                }

                return true;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.IsEqual error: ", exc); }
        }

        /// <summary>
        /// Same result as IsEqual, and it also returns a text naming the first difference. The text
        /// is null exactly when the result is true.
        /// </summary>
        public static bool IsEqual(this string s1, string s2, bool ignoreCase, out string descriptionOfDifferences)
        {
            try
            {
                string str1 = s1 ?? string.Empty,
                       str2 = s2 ?? string.Empty;

                int len1 = str1.Length,
                    len2 = str2.Length;

                if (len1 != len2)
                {
                    // The length message lists the first string's length and then the second's.
                    descriptionOfDifferences = "Length is different: {0} und {1}.".FormatWith(len1, len2);
                    return false;
                }


                if (ignoreCase)
                {
                    for (int i = 0; i < len1; i++)
                    {
                        char c1 = str1[i],
                             c2 = str2[i];

                        char cMin1 = Char.ToLowerInvariant(c1),
                             cMin2 = Char.ToLowerInvariant(c2);

                        if (cMin1 != cMin2)
                        {
                            // The index is zero-based and is shown against the second string's
                            // length. The message lists both original characters and their
                            // lowercased forms.
                            descriptionOfDifferences = "Character {0} of {1} is different: '{2}' (minor '{4}') und '{3}' (minor '{5}').".FormatWith(i, len2, c1, c2, cMin1, cMin2);
                            return false;
                        }
                    }

                    descriptionOfDifferences = null;
                    return true;
                }

                for (int i = 0; i < len1; i++)
                {
                    char c1 = str1[i],
                         c2 = str2[i];

                    if (c1 != c2)
                    {
                        // In the case-sensitive branch only the two raw characters are reported.
                        // Because the lengths are equal at this point, len2 is the length of both
                        // strings.
                        descriptionOfDifferences = "Character {0} of {1} is different: '{2}' and '{3}'.".FormatWith(i, len2, c1, c2);
                            return false;
                    }
                }

                descriptionOfDifferences = null;
                return true;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.IsEqual (with differences description) error: ", exc); }
        }

        #endregion
        #region "Gleicher Anfang"

        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        public static bool HasSameBeginning(this string s1, string s2, bool ignoreCase)
        {
            // Returns true when one string is a prefix of the other, because only the shorter
            // length is compared. An empty or null input always gives false.
            try
            {
                string str1 = s1 ?? string.Empty,
                       str2 = s2 ?? string.Empty;

                int len1 = str1.Length,
                    len2 = str2.Length;

                // An empty string has no beginning to share, so "" against "abc" is false here,
                // and null is handled the same way.
                if (len1 < 1 || len2 < 1) { return false; }

                // With "ab" and "abc", minLength is 2, both characters match, and the result is
                // true.
                int minLength = Math.Min(len1, len2);


                if (ignoreCase)
                {
                    for (int i = 0; i < minLength; i++)
                    {
                        char c1 = str1[i],
                             c2 = str2[i];

                        char cMin1 = Char.ToLowerInvariant(c1),
                             cMin2 = Char.ToLowerInvariant(c2);

                        if (cMin1 != cMin2) { return false; }
                    }

                    return true;
                }



                for (int i = 0; i < minLength; i++)
                {
                    char c1 = str1[i],
                         c2 = str2[i];

                    if (c1 != c2) { return false; }
                }

                return true;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.HasSameBeginning-Fehler: ", exc); }
        }

        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        public static bool HasSameBeginning(this string s1, string s2, bool ignoreCase, out string descriptionOfDifferences)
        {
            // Same outcome as the HasSameBeginning overload without out, and it also reports why
            // the check failed. The description is null on success.
            try
            {
                string str1 = s1 ?? string.Empty,
                       str2 = s2 ?? string.Empty;

                int len1 = str1.Length,
                    len2 = str2.Length;

                if (len1 < 1 || len2 < 1)
                {
                    // The message lists both lengths, so it is clear which input was empty or
                    // null.
                    descriptionOfDifferences = "At least 1 string is empty - lengths: {0}; {1}.".FormatWith(len1, len2);
                    return false;
                }


                int minLength = Math.Min(len1, len2);


                if (ignoreCase)
                {
                    for (int i = 0; i < minLength; i++)
                    {
                        char c1 = str1[i],
                             c2 = str2[i];

                        char cMin1 = Char.ToLowerInvariant(c1),
                             cMin2 = Char.ToLowerInvariant(c2);

                        if (cMin1 != cMin2)
                        {
                            // The index is zero-based from the start, but len2 is the second
                            // string's full length, not the compared length.
                            descriptionOfDifferences = "Character {0} of {1} is different: '{2}' (minor '{4}') und '{3}' (minor '{5}').".FormatWith(i, len2, c1, c2, cMin1, cMin2);
                            return false;
                        }
                    }

                    descriptionOfDifferences = null;
                    return true;
                }



                for (int i = 0; i < minLength; i++)
                {
                    char c1 = str1[i],
                         c2 = str2[i];

                    if (c1 != c2)
                    {
                        descriptionOfDifferences = "Character {0} of {1} is different: '{2}' and '{3}'.".FormatWith(i, len2, c1, c2);
                        return false;
                    }
                }

                descriptionOfDifferences = null;
                return true;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.HasSameBeginning error: ", exc); }
        }

        /// <summary>
        /// Checks if tow strings have the same beginning.
        /// </summary>
        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        /// <param name="commonLength">Length of the same beginning.</param>
        /// <returns>
        /// True if the same beginning must be at least 1.
        /// </returns>
        public static bool HasSameBeginning(this string str1, string str2, bool ignoreCase, out int commonLength)
        {
            // Counts how many leading characters match and returns true when that count is at
            // least 1. Unlike the bool-only overload, a partial match such as "abcx" and "abyz"
            // gives true with commonLength 2.
            try
            {
                int len1 = str1 == null ? 0 : str1.Length,
                    len2 = str2 == null ? 0 : str2.Length;

                int minLength = Math.Min(len1, len2);
                // Either input null or empty sets commonLength to 0 and returns false before any
                // character is read.
                if (minLength < 1) {
                    commonLength = 0;
                    return false;
                }

                int indexCommon = 0;
                if (ignoreCase)
                {
                    for (int i = 0; i < minLength; i++)
                    {
                        // The loop stops at the first mismatch, so indexCommon is the length of
                        // the shared prefix and never exceeds the shorter length.
                        if (Char.ToLowerInvariant(str1[i]) != Char.ToLowerInvariant(str2[i])) { break; }
                    
                        indexCommon++;
                    }
                }
                else
                {
                    for (int i = 0; i < minLength; i++)
                    {
                        if (str1[i] != str2[i]) { break; }
                    
                        indexCommon++;
                    }
                }

                commonLength = indexCommon;
                // commonLength is always assigned before returning, as an out parameter requires.
                return indexCommon > 0;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.HasSameBeginning error (String1, String2, out Common Length): ", exc); }
        }

        /// <summary>
        /// Checks if tow strings have the same beginning.
        /// </summary>
        /// <param name="minLength">
        /// Value of 1 returns the same result as the method HasSameBeginning(out ...).
        /// </param>
        public static bool HasSameBeginning(this string str1, string str2, int minLength, out int commonLength, bool ignoreCase = false)
        {
            // Like the previous overload, but the caller sets the threshold. For example, "abcx"
            // and "abcy" with minLength 3 give commonLength 3 and true, while minLength 4 gives
            // false.
            try
            {
                int len1 = str1 == null ? 0 : str1.Length,
                    len2 = str2 == null ? 0 : str2.Length;

                int minLengthStrings = Math.Min(len1, len2);
                // An empty or null input returns false for any minLength, even 0 or a negative
                // value.
                if (minLengthStrings < 1) {
                    commonLength = 0;
                    return false;
                }

                int indexCommon = 0;
                if (ignoreCase)
                {
                    for (int i = 0; i < minLengthStrings; i++)
                    {
                        if (Char.ToLowerInvariant(str1[i]) != Char.ToLowerInvariant(str2[i])) { break; }
                    
                        indexCommon++;
                    }
                }
                else
                {
                    for (int i = 0; i < minLengthStrings; i++)
                    {
                        if (str1[i] != str2[i]) { break; }
                    
                        indexCommon++;
                    }
                }

                commonLength = indexCommon;
                // When minLength is 0 or below, any two non-empty strings pass, even if their
                // first characters differ.
                return indexCommon >= minLength;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.HasSameBeginning error (String1, String2, MinLength, out Common Length): ", exc); }
        }

        /// <summary>
        /// Checks if tow strings have the same beginning.
        /// </summary>
        /// <param name="minLength">
        /// Value of 1 returns the same result as the method HasSameBeginning().
        /// </param>
        public static bool HasSameBeginning(this string str1, string str2, int minLength, bool ignoreCase = false)
        {
            // Same comparison and threshold as the overload above, only without reporting the
            // common length.
            try
            {
                int len1 = str1 == null ? 0 : str1.Length,
                    len2 = str2 == null ? 0 : str2.Length;

                int minLengthStrings = Math.Min(len1, len2);
                if (minLengthStrings < 1) { return false; }

                int indexCommon = 0;
                if (ignoreCase)
                {
                    for (int i = 0; i < minLengthStrings; i++)
                    {
                        if (Char.ToLowerInvariant(str1[i]) != Char.ToLowerInvariant(str2[i])) { break; }
                    
                        indexCommon++;
                    }
                }
                else
                {
                    for (int i = 0; i < minLengthStrings; i++)
                    {
                        if (str1[i] != str2[i]) { break; }
                    
                        indexCommon++;
                    }
                }

                // Because the count is capped at the shorter length, a minLength larger than the
                // shorter string can never be reached.
                return indexCommon >= minLength;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.HasSameBeginning-Fehler (String1, String2, MinLength): ", exc); }
        }

        /// <summary>
        /// Gets the length of the common beginning of two strings.
        /// </summary>
        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        public static int GetLength_OfCommonBeginning(this string str1, string str2, bool ignoreCase)
        {
            // Returns the number of leading characters the two strings share, from 0 up to the
            // shorter length. Null is treated as length 0.
            try
            {
                int len1 = str1 == null ? 0 : str1.Length,
                    len2 = str2 == null ? 0 : str2.Length;

                int minLengthStrings = Math.Min(len1, len2);
                // With a null or empty input the result is 0 and no characters are compared.
                if (minLengthStrings < 1) { return 0; }

                int indexCommon = 0;
                if (ignoreCase)
                {
                    for (int i = 0; i < minLengthStrings; i++)
                    {
                        if (Char.ToLowerInvariant(str1[i]) != Char.ToLowerInvariant(str2[i])) { break; }
                        indexCommon++;
                    }
                }
                else
                {
                    for (int i = 0; i < minLengthStrings; i++)
                    {
                        if (str1[i] != str2[i]) { break; }
                        indexCommon++;
                    }
                }

                // For example, "Report1" and "report2" give 6 with ignoreCase, and 0 without it
                // because 'R' and 'r' differ.
                return indexCommon;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.GetLength_OfCommonBeginning-Fehler: ", exc); }
        }

        /// <summary>
        /// This list determines which string has the largest quantity of matching characters from the beginning of the string that was sought.
        /// Returns the string that matches the most - or null if it can't be found.
        /// </summary>
        /// <param name="lengthOfCommonBeginning">
        /// Longest found length of the common beginning, i. e. position of the last matching letter in the string that contains the longest quantity of matching characters from the beginning of the string that was sought in relation to the string that was sought.
        /// </param>
        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        public static string GetString_WithLongestCommonBeginning(this IEnumerable<string> stringList, string soughtBeginning, out int lengthOfCommonBeginning, bool ignoreCase)
        {
            // Scans the whole list and keeps the string whose prefix in common with
            // soughtBeginning is longest, reporting that length. It returns null and length 0 when
            // no string shares even its first character.
            try
            {
                // Assigned first so the out value is defined on every early return.
                lengthOfCommonBeginning = 0;

                if (!stringList.HasElements()) { return null; }
                // An empty search term matches everything trivially, so the first element is
                // returned and the reported length stays 0.
                if (String.IsNullOrEmpty(soughtBeginning)) { return stringList.First(); }


                int commonLength_Max = 0,
                    commonLength_Curr = 0;

                string maxString = null;

                foreach (string currString in stringList)
                {
                    // A null list element is passed to the extension method as a null string and
                    // counts as length 0, so it is skipped rather than failing.
                    bool same = currString.HasSameBeginning(soughtBeginning, ignoreCase, out commonLength_Curr);

                    // Only a strictly greater length replaces the current best, so among equal
                    // matches the earliest in the list wins. For example, with ["abx", "aby"] and
                    // "abz", "abx" is returned with length 2.
                    if (same && commonLength_Curr > commonLength_Max)
                    {
                        commonLength_Max = commonLength_Curr;
                        maxString = currString;
                    }
                }

                lengthOfCommonBeginning = commonLength_Max;
                return maxString;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.GetString_WithLongestCommonBeginning error (String list with {0} elements: {1} | sought: \"{2}\"): ".FormatWith(stringList.Length3B()), exc); }
        }

        /// <summary>
        /// This list determines which string has the largest quantity of matching characters from the beginning of the string that was sought.
        /// Returns the string that matches the most - or null if it can't be found.
        /// </summary>
        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        public static string GetString_WithLongestCommonBeginning(this IEnumerable<string> stringList, string soughtBeginning, bool ignoreCase)
        {
            // Same selection as the overload above, without reporting the length.
            try
            {
                // An empty list gives null, and an empty search term gives the first element.
                if (!stringList.HasElements()) { return null; }
                if (String.IsNullOrEmpty(soughtBeginning)) { return stringList.First(); }


                int commonLength_Max = 0,
                    commonLength_Curr = 0;

                string maxString = null;

                foreach (string currString in stringList)
                {
                    bool same = currString.HasSameBeginning(soughtBeginning, ignoreCase, out commonLength_Curr);

                    // The comparison is strictly greater here too, so ties again favour the first
                    // string in enumeration order.
                    if (same && commonLength_Curr > commonLength_Max)
                    {
                        commonLength_Max = commonLength_Curr;
                        maxString = currString;
                    }
                }

                return maxString;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.GetString_WithLongestCommonBeginning error (String list with {0} elements: {1} | sought: \"{2}\"): ".FormatWith(stringList.Length3B()), exc); }
        }

        #endregion
        #region "Gleiches Ende"

        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        public static bool HasSameEnd(this string s1, string s2, bool ignoreCase)
        {
            // The mirror of HasSameBeginning. It compares from the last character backwards over
            // the shorter length, so it returns true when one string is a suffix of the other, and
            // false when either is empty.
            try
            {
                string str1 = s1 ?? string.Empty,
                       str2 = s2 ?? string.Empty;

                int len1 = str1.Length,
                    len2 = str2.Length;

                if (len1 < 1 || len2 < 1) { return false; }

                int minLength = Math.Min(len1, len2);


                if (ignoreCase)
                {
                    for (int i = 0; i < minLength; i++)
                    {
                        // The offset i counts back from the end. With "walking" and "king", i=0
                        // compares index 6 with index 3 ('g'), and four steps later the result is
                        // true.
                        int index1 = len1 - (i + 1),
                            index2 = len2 - (i + 1);

                        char c1 = str1[index1],
                             c2 = str2[index2];

                        char cMin1 = Char.ToLowerInvariant(c1),
                             cMin2 = Char.ToLowerInvariant(c2);

                        if (cMin1 != cMin2) { return false; }
                    }

                    return true;
                }


                for (int i = 0; i < minLength; i++)
                {
                    int index1 = len1 - (i + 1),
                        index2 = len2 - (i + 1);

                    char c1 = str1[index1],
                         c2 = str2[index2];

                    if (c1 != c2) { return false; }
                }

                return true;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.HasSameEnd error: ", exc); }
        }

        /// <param name="ignoreCase">
        /// If set to true - comparison is done with ToLowerInvariant().
        /// </param>
        public static bool HasSameEnd(this string s1, string s2, bool ignoreCase, out string descriptionOfDifferences)
        {
            // Suffix check that also describes the first mismatch. The description is null on
            // success.
            try
            {
                string str1 = s1 ?? string.Empty,
                       str2 = s2 ?? string.Empty;

                int len1 = str1.Length,
                    len2 = str2.Length;

                if (len1 < 1 || len2 < 1)
                {
                    descriptionOfDifferences = "At least 1 string is empty - lengths: {0}; {1}.".FormatWith(len1, len2);
                    return false;
                }


                int minLength = Math.Min(len1, len2);

                if (ignoreCase)
                {
                    for (int i = 0; i < minLength; i++)
                    {
                        int index1 = len1 - (i + 1),
                            index2 = len2 - (i + 1);

                        char c1 = str1[index1],
                             c2 = str2[index2];

                        char cMin1 = Char.ToLowerInvariant(c1),
                             cMin2 = Char.ToLowerInvariant(c2);

                        if (cMin1 != cMin2)
                        {
                            // The reported position is the offset counted back from the end of the
                            // strings, not an index from the start.
                            descriptionOfDifferences = "Character {0} of {1} is different: '{2}' (minor '{4}') und '{3}' (minor '{5}').".FormatWith(i, len2, c1, c2, cMin1, cMin2);
                            return false;
                        }
                    }

                    descriptionOfDifferences = null;
                    return true;
                }


                for (int i = 0; i < minLength; i++)
                {
                    int up1 = len1 - (i + 1),
                        up2 = len2 - (i + 1);

                    char c1 = str1[up1],
                         c2 = str2[up2];

                    if (c1 != c2)
                    {
                        // Also a back-offset. For "abc" and "xbd", the message names position 0,
                        // meaning the last characters 'c' and 'd'.
                        descriptionOfDifferences = "Character {0} of {1} is different: '{2}' and '{3}'.".FormatWith(i, len2, c1, c2);
                        return false;
                    }
                }

                descriptionOfDifferences = null;
                return true;
            }
            catch (Exception exc) { throw new Exception("StringExtensions.HasSameEnd error: ", exc); }
        }

        #endregion



        /// <summary>
        /// Checks that every string in the list agrees with the longest one seen so far over their
        /// common length, and returns that longest string. Any conflict throws, and an empty or
        /// null list gives "".
        /// </summary>
        public static string GetLongestString_OfGroupWithSameBeginning(this IEnumerable<string> stringList, StringComparison comparison)
        {
            try
            {
                // A null list is replaced before the Queue is built, and the catch block below
                // also relies on this when it joins the elements.
                if (stringList == null) { stringList = new string[] { }; }

                Queue<string> restStrings = new Queue<string>(stringList);
                // possibleElement starts empty, so the first element is always accepted, because
                // the common length is 0.
                string currentElement = null,
                       possibleElement = string.Empty;

                while (restStrings.HasElements())
                {
                    // A null element is treated as "". Since an empty string has length 0, it
                    // always passes the check.
                    currentElement = restStrings.Dequeue() ?? string.Empty;


                    // Only the shorter of the two lengths is compared. This is also the full
                    // length of the shorter string, so the shorter string must be a prefix of the
                    // longer one.
                    int lgthMin = Math.Min(currentElement.Length, possibleElement.Length);

                    bool overall_EqualBeginning;
                    // When the current string is at least as long, its leading part is compared
                    // with the whole running result. Otherwise the running result's leading part
                    // is compared with the current string. The StringComparison argument decides
                    // case and culture.
                    if (lgthMin < 1) { overall_EqualBeginning = true; }
                    else if (currentElement.Length >= possibleElement.Length) { overall_EqualBeginning = String.Equals(currentElement.Substring(0, lgthMin), possibleElement, comparison); }
                    else { overall_EqualBeginning = string.Equals(possibleElement.Substring(0, lgthMin), currentElement, comparison); }

                    // For example, ["ab", "abc", "a"] passes and gives "abc", while ["ab", "ac"]
                    // throws on "ac", because "ac" and "ab" differ at index 1.
                    if (!overall_EqualBeginning) { throw new Exception("The strings from list \"" + currentElement + "\" and \"" + possibleElement + "\" don't have the same beginning."); }

                    // Only a strictly longer string replaces the result, so of two equally long
                    // accepted strings the first one is kept.
                    if (currentElement.Length > possibleElement.Length) { possibleElement = currentElement; }
                }

                return possibleElement;
            }
            catch (Exception exc) 
            {
                // The error message lists every element of the list on its own indented line,
                // together with the element count.
                string all = String.Join(Environment.NewLine + "   ", stringList);
                throw new Exception(String.Format("StringExtensions.GibVollenSGetLongestString_OfGroupWithSameBeginning error{0}   {1} Strings contained in list:{2}   {3}{4}   Error details: ", Environment.NewLine, stringList.Count(), Environment.NewLine, all, Environment.NewLine), exc); 
            }
        }



        /// <summary>
        /// Returns the length of the string, or 0 for null. This lets callers call it on a value
        /// that may be null without checking first.
        /// </summary>
        public static int Length(this string str)
        {
            if (str == null) { return 0; }

            return str.Length;
        }
    }
}
