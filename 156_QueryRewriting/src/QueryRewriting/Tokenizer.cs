/*
 * Splits a string into tokens separated by any character from a delimiter set and also hands them
 * out through MoveNext and Current. Initialize, or Begin, which ignores its int argument, loads
 * the text and delimiters and must run before tokens are read. HasMoreTokens skips delimiters and
 * caches the resulting start in nextPosition. NextToken reuses that cached start unless
 * delimitersChanged is set, then scans to the next delimiter and moves position past the token.
 */
using System;
namespace QueryRewriting
{
    internal class Tokenizer : Cursor
    {
        private int position;
        /// <summary>
        /// Token start found by HasMoreTokens; -1 means no cached value.
        /// </summary>
        private int nextPosition;
        private int textLength;
        private string text;
        private string delimiters;
        private bool returnDelimiters;
        private bool delimitersChanged;
        /// <summary>
        /// Highest delimiter char, used as a quick reject. With delimiters " ,;" the max is ';', so
        /// any letter, being above it, skips the IndexOf search.
        /// </summary>
        private char maxDelimiter;
        private bool skipDelimiters = true;
        internal Tokenizer()
        {
            ResetState();
        }

        /// <summary>
        /// Does not recompute maxDelimiter and leaves text empty, so no tokens are available until
        /// Initialize runs.
        /// </summary>
        public void ResetState()
        {
            text = "";
            position = 0;
            this.nextPosition = -1;
            delimitersChanged = false;
            textLength = 0;
            delimiters = " \t\n\r\f";
            returnDelimiters = false;
            skipDelimiters = true;
        }

        public void Begin(string value, int unused, string delimiterChars)
        {
            this.Initialize(value, delimiterChars);
        }

        /// <summary>
        /// value must not be null because its Length is read. A null delimiter set makes
        /// maxDelimiter '\0'.
        /// </summary>
        public void Initialize(string value, string delimiterChars)
        {
            position = 0;
            this.nextPosition = -1;
            delimitersChanged = false;
            text = value;
            textLength = text.Length;
            delimiters = delimiterChars;
            returnDelimiters = false;
            ComputeMaxDelimiter();
        }

        private void ComputeMaxDelimiter()
        {
            if (delimiters == null)
            {
                maxDelimiter = '\0';
                return;
            }
            char max = '\0';
            for (int index = 0; index < delimiters.Length; index++)
            {
                char current = delimiters[index];
                if (max < current)
                {
                    max = current;
                }
            }
            maxDelimiter = max;
        }

        /// <summary>
        /// A null delimiter set is replaced by "" here. When skipDelimiters is false or
        /// returnDelimiters is true, start comes back unchanged.
        /// </summary>
        private int SkipDelimiters(int start)
        {
            if (delimiters == null)
            {
                delimiters = "";
            }
            int index = start;
            if (!skipDelimiters)
            {
                return index;
            }
            while (!returnDelimiters && index < textLength)
            {
                char current = text[index];
                if (current > maxDelimiter || delimiters.IndexOf(current) < 0)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Stops at the first delimiter or at the end of the text. With returnDelimiters set and a
        /// delimiter right at start, that single delimiter is consumed so it forms its own token.
        /// </summary>
        private int ScanToken(int start)
        {
            int index = start;
            while (index < textLength)
            {
                char current = text[index];
                if (current <= maxDelimiter && delimiters.IndexOf(current) >= 0)
                {
                    break;
                }
                index++;
            }
            if (returnDelimiters && start == index)
            {
                char current = text[index];
                if (current <= maxDelimiter && delimiters.IndexOf(current) >= 0)
                {
                    index++;
                }
            }
            return index;
        }

        /// <summary>
        /// Does not move position, so repeated calls give the same answer.
        /// </summary>
        public bool HasMoreTokens()
        {
            this.nextPosition = this.SkipDelimiters(position);
            return this.nextPosition < textLength;
        }

        /// <summary>
        /// With skipDelimiters false, position steps one past the delimiter that ended the token,
        /// and the end index passed on is the scan end. For "a,,b" split on ",", this gives "a",
        /// then the empty range 2..2, then "b".
        /// </summary>
        public string NextToken()
        {
            position = this.nextPosition >= 0 && !delimitersChanged ? this.nextPosition : this.SkipDelimiters(position);
            delimitersChanged = false;
            this.nextPosition = -1;
            if (position >= textLength)
            {
                return "";
            }
            int start = position;
            position = ScanToken(position);
            if (!skipDelimiters)
            {
                position++;
                return StringHelper.Y(text, start, position - 1);
            }
            return StringHelper.Y(text, start, position);
        }

        public virtual bool MoveNext()
        {
            return HasMoreTokens();
        }

        /// <summary>
        /// Each call consumes a token, so call it once per MoveNext.
        /// </summary>
        public virtual object Current()
        {
            return this.NextToken();
        }
    }
}
