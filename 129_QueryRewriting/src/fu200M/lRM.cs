/*
 * Static helpers for testing a pattern against text, collecting its results, and splitting
 * pipe-delimited text. Q and f both build a KA from the pattern and call J on the value. Q checks
 * only the first result's B(). f adds f(0) for each result, calling i() until it returns false. h
 * splits on | characters that are neither backslash-escaped nor inside double quotes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// Handles escaping rules for regexes
    /// </summary>
    internal class lRM
    {
        
        /// <summary>
        /// Returns true if a value matches the given regex
        /// </summary>
        public static System.Boolean Q(System.String value, System.String pattern)
        {
            return !tN.Iw(new KA(pattern).J(value).B());
        }
        
        /// <summary>
        /// Returns all matches of the given regex in a value
        /// </summary>
        public static NQy<System.String> f(System.String value, System.String pattern)
        {
            NQy<System.String> matches = new NQy<System.String>();
            Kg match = new KA(pattern).J(value);
            // Guards the do-while so that nothing is added when the first check already fails.
            if (!tN.Iw(match.B()))
            {
                System.Boolean more;
                do
                {
                    matches.Add(match.f(0));
                    more = match.i();
                }
                while (more);
            }
            return matches;
        }
        
        /// <summary>
        /// Tokenize a string using any unescaped, unquoted | chars.
        /// </summary>
        public static NQy<System.String> h(System.String value)
        {
            // The appended | lets the final token end at a separator like every other token. If a
            // double quote is left open, this trailing | does not split, and the text after the
            // last split is not returned.
            value = (value + "|");
            NQy<System.String> tokens = new NQy<System.String>();
            System.Int32 lastSeparator = -1;
            System.Boolean escaped = false;
            System.Boolean quoted = false;
            System.Int32 length = value.Length;
            for (System.Int32 i = 0; i < length; i++)
            {
                System.Char ch = value[i];
                // The character after a backslash is skipped, so \| neither splits nor toggles
                // quoting. The backslash itself stays in the token.
                if (escaped)
                {
                    escaped = false;
                }
                else if (ch == '\\')
                {
                    escaped = true;
                }
                else if (ch == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && ch == '|' && i > (lastSeparator + 1))
                {
                    // UxM.h gets the range from just after the previous separator up to the
                    // current one.
                    System.String token = UxM.h(value, lastSeparator + 1, i).Trim();
                    lastSeparator = i;
                    // Tokens that are blank after trimming are dropped.
                    if (token.Length != 0)
                    {
                        tokens.Add(token);
                    }
                }
            }
            return tokens;
        }
    }
}
