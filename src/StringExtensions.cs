/*
 * Text helpers: turning identifiers into spaced, capitalized labels and back, replacing characters
 * or ranges by index, trimming a prefix or suffix, reducing names to a lowercase, space-free form
 * for loose matching, and parsing numbers whose decimal separator may be a dot or a comma.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class StringExtensions
{
    public static string Nicified(this string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return "";
        string result = text;
        // The first and last characters are never tested, and result.Length is re-read each pass
        // because inserts lengthen the string. A space goes before an uppercase letter after a
        // lowercase one, at each digit/non-digit change, and before an uppercase letter followed
        // by a lowercase one: "fooHTMLValue" becomes "Foo HTML Value".
        for (int c = 1; c < result.Length - 1; ++c)
        {
            bool isUpper = char.IsUpper(result[c]), isDigit = char.IsDigit(result[c]), previousIsLower = char.IsLower(result[c - 1]), previousIsDigit = char.IsDigit(result[c - 1]);
            // ++c skips the character just pushed one place right, so it is not tested again.
            if (isUpper && previousIsLower || isDigit != previousIsDigit || (isUpper && c + 1 < result.Length && char.IsLower(result[c + 1]))) { result = result.Insert(c, " "); ++c; }
        }
        if (char.IsLower(result[0])) result = result[0].ToString().ToUpper() + result.Substring(1);
        return result;
    }
    public static string Denicified(this string text)
    {
        string result = text;
        result = result.Replace(" ", ""); 
        // text needs at least one non-space character, since result[0] is read after spaces are
        // removed; "Foo Bar" becomes "fooBar".
        result = result.ReplaceAt(0, result[0].ToString().ToLower()[0]);
        return result;
    }
    public static string ReplaceAt(this string text, int index, char newChar)
    {
        var charArray = text.ToCharArray();
        charArray[index] = newChar;
        return new string(charArray);
    }
    public static string ReplaceAt(this string text, int index, int count, string newValue)
    {
        // count is cut to the characters left after index: "abcdef" with index 4, count 5 and "XY"
        // removes 2 and gives "abcdXY".
        return text.Remove(index, Mathf.Min(count, text.Length - index))
            .Insert(index, newValue);
    }
    public static string Simplified(this string text)
    {
        // Used by the name lookups in IEnumerableExtensions, so "Main Menu" and "mainmenu" compare
        // equal.
        return text.ToLower().Replace(" ", string.Empty);
    }

    public static string RemovePrefix(this string text, string prefix)
    {
        string newText = text;
        // Strips at most one copy of the prefix.
        if (newText.StartsWith(prefix))
        {
            newText = newText.Remove(0, prefix.Length);
        }
        return newText;
    }
    public static string RemoveSufix(this string text, string sufix)
    {
        string newText = text;
        if (newText.EndsWith(sufix))
        {
            newText = newText.Remove(newText.Length - sufix.Length);
        }
        return newText;
    }
    /// <summary>
    /// A culture whose decimal separator is a comma, looked up once for both parse methods.
    /// </summary>
    static readonly CultureInfo commaDecimalCulture = CultureInfo.GetCultureInfo("fr-FR");

    /// <summary>
    /// Reads a number written with a '.' or a ',' decimal separator on any machine: dots become
    /// commas, then the text is parsed with a comma-decimal culture. "1.5" and "1,5" give 1.5.
    /// </summary>
    public static bool TryParseCommaDecimal(this string text, out float value)
    {
        return float.TryParse(text.Replace('.', ','), NumberStyles.Float | NumberStyles.AllowThousands, commaDecimalCulture, out value);
    }

    /// <summary>As TryParseCommaDecimal, but throws on text that is no number.</summary>
    public static float ParseCommaDecimal(this string text)
    {
        return float.Parse(text.Replace('.', ','), NumberStyles.Float | NumberStyles.AllowThousands, commaDecimalCulture);
    }
    public static string[] ParseStringList(this string s, string separator)
    {
        // Splits on the whole separator string and keeps empty entries: "a;;b" with ";" gives "a",
        // "", "b".
        return s.Split(separator);
    }
}
