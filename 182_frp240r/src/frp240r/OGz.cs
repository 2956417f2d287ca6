/*
 * Reads tokens one at a time from a text through a cursor that only moves forward, apart from one
 * step back after skipping whitespace. AJ skips leading whitespace and NUL characters, then
 * collects characters up to the next unquoted whitespace. A single quote switches to quoted mode,
 * where whitespace is kept and a doubled quote yields one quote. AQ hands the input and cursor to
 * OKV.u, or gives an empty string once the input is used up.
 */
using frp240r;
#nullable enable

#region

using System;

#endregion

namespace frp240r
{
    internal sealed class OGz
    {
        public OGz(string text)
        {
            input = text;
        }

        /// <summary>
        /// Example: for "  'it''s here' next" the first call returns "it's here" and the second
        /// returns "next"; empty or all-whitespace input returns "".
        /// </summary>
        public string AJ()
        {
            OKc token = new OKc();
            SkipWhitespace();
            if (AF())
            {
                return "";
            }
            bool quoted = false;
            while (!AF())
            {
                char ch = Next();
                // The whitespace that ends an unquoted token is consumed, so the next call starts
                // just after it.
                if (!quoted && char.IsWhiteSpace(ch))
                {
                    break;
                }
                // A quote opens quoted mode whether or not it is the first character of the token,
                // and is not added to the token.
                if (ch == Quote)
                {
                    if (!quoted)
                    {
                        quoted = true;
                        continue;
                    }
                    // In quoted mode a quote followed by another quote falls through and appends
                    // one quote; a lone quote, or one at the end of input, ends the token, and the
                    // character read after it is consumed.
                    if (AF() || Next() != Quote)
                    {
                        break;
                    }
                }
                token.NH(ch);
            }
            return token.ToString();
        }

        public bool AF()
        {
            bool atEnd = position >= input.Length;
            return atEnd;
        }

        public string AQ()
        {
            string rest = !AF() ? OKV.u(input, position) : "";
            return rest;
        }

        /// <summary>
        /// Back undoes the read of the first character that is neither whitespace nor NUL, leaving
        /// the cursor on it for AJ.
        /// </summary>
        private void SkipWhitespace()
        {
            while (!AF())
            {
                char ch = Next();
                if (!char.IsWhiteSpace(ch) && ch != 0)
                {
                    Back();
                    return;
                }
            }
        }

        /// <summary>
        /// Callers check AF first, so the exception is only reached if that check is skipped.
        /// </summary>
        private char Next()
        {
            if (AF())
            {
                throw new HE("RedshiftDialect", "End of input text was reached.");
            }
            return input[position++];
        }

        private void Back()
        {
            position--;
        }

        private static readonly char Quote = '\'';

        private string input;

        private int position = 0;
    }
}
