/*
 * Splits a string into tokens separated by any character from a delimiter set, offered both
 * through HasMoreTokens/NextToken and through the enumeration overrides. The string is held in
 * Label, the delimiters in Tag, and currentPosition marks where the next scan starts.
 * HasMoreTokens caches the start of the next token in Position so that NextToken can reuse it. A
 * few static helpers each wrap a single framework call.
 */
using MelmeTro.core.j2cs;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ciphers
{
    internal sealed class TokenEnumerator : JavaVectorEnumeration
    {
        private int currentPosition;
        private int maxPosition;
        private bool returnDelimiters;
        /// <summary>
        /// Largest delimiter character, so most non-delimiters are rejected by one comparison
        /// before Tag is searched.
        /// </summary>
        private char maxDelimChar;

        internal TokenEnumerator(string str, string delimiters, bool returnDelimiters)
        {
            currentPosition = 0;
            // -1 means no start index is cached from HasMoreTokens.
            Position = -1;
            IsActive = false;
            if (str == null)
            {
                str = StringTable.DecodeString(1115147797, 7, null);
            }
            Label = str;
            maxPosition = str.Length;
            Tag = delimiters;
            this.returnDelimiters = returnDelimiters;
            SetMaxDelimChar();
        }

        internal TokenEnumerator(string str, string delimiters) : this(str, delimiters, false)
        {
        }

        /// <summary>
        /// With delimiters ",;" this yields ';', and a null set yields '\0'.
        /// </summary>
        private void SetMaxDelimChar()
        {
            if (Tag == null)
            {
                maxDelimChar = '\0';
                return;
            }
            char max = '\0';
            for (int i = 0; i < Tag.Length; i++)
            {
                char c = Tag[i];
                if (max < c)
                {
                    max = c;
                }
            }
            maxDelimChar = max;
        }

        /// <summary>
        /// Throws if no delimiter set was given. When delimiters are returned as tokens, nothing is
        /// skipped and the start index comes back unchanged.
        /// </summary>
        private int SkipDelimiters(int startPosition)
        {
            if (Tag == null)
            {
                throw new NullReferenceException();
            }
            int position = startPosition;
            while (!returnDelimiters && position < maxPosition)
            {
                char c = Label[position];
                if (c > maxDelimChar || Tag.IndexOf(c) < 0)
                {
                    break;
                }
                position++;
            }
            return position;
        }

        /// <summary>
        /// Returns the index just past the token. For "a,,b" with ",", a scan from 0 stops at 1 and
        /// gives "a". When delimiters are returned as tokens, a start on a delimiter consumes that
        /// one character, so a scan from 1 gives ",".
        /// </summary>
        private int ScanToken(int startPosition)
        {
            int position = startPosition;
            while (position < maxPosition)
            {
                char c = Label[position];
                if (c <= maxDelimChar && Tag.IndexOf(c) >= 0)
                {
                    break;
                }
                position++;
            }
            if (returnDelimiters && startPosition == position)
            {
                char c = Label[position];
                if (c <= maxDelimChar && Tag.IndexOf(c) >= 0)
                {
                    position++;
                }
            }
            return position;
        }

        internal bool HasMoreTokens()
        {
            Position = SkipDelimiters(currentPosition);
            return Position < maxPosition;
        }

        internal string NextToken()
        {
            // The cached index is used only if HasMoreTokens ran since the last token and IsActive
            // is false. Otherwise delimiters are skipped again: for "a,,b" after "a", the skip
            // from 1 lands on 3 and gives "b".
            currentPosition = Position >= 0 && !IsActive ? Position : SkipDelimiters(currentPosition);
            IsActive = false;
            Position = -1;
            // Reached when only delimiters or nothing remain.
            if (currentPosition >= maxPosition)
            {
                throw new Exception();
            }
            int start = currentPosition;
            currentPosition = ScanToken(currentPosition);
            return Label.Substring(start, currentPosition - start);
        }

        public override bool HasMoreElements()
        {
            return HasMoreTokens();
        }

        public override object NextElement()
        {
            return NextToken();
        }

        internal static TimeSpan GetTimeDifference(DateTime end, DateTime start, short keyA, int keyB)
        {
            return end - start;
        }

        internal static IntPtr ToUnmanagedString<T0>(T0 value, int keyA, char keyB) where T0 : class
        {
            // The cast throws if value is not a string. The UTF-16 copy is in unmanaged memory and
            // must be released with Marshal.FreeHGlobal.
            return Marshal.StringToHGlobalUni((string)(object)value);
        }

        internal static void IsSamePointer<T0>(T0 control, decimal maximum, int keyA, short keyB) where T0 : NumericUpDown
        {
            control.Maximum = maximum;
        }

        internal sealed class FlagState
        {
            internal bool IsSet;

            internal FlagState()
            {
            }
        }
    }
}
