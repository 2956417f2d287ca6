/*
 * Splits a string into tokens separated by any character of a delimiter set: V reports whether
 * another token exists and Q returns it, with ex and eF exposing the same pair through SkT. V
 * caches the index past leading delimiters in nextPosition so the following Q does not scan again,
 * and Q clears that cache after use. ye or the three-argument constructor load new text and
 * delimiters; r resets to empty text with whitespace delimiters.
 */
using System;

namespace dxo200P
{
    sealed class Mvv : SkT
    {
        internal Mvv()
        {
            r();
        }

        public void r()
        {
            text = "";
            position = 0;
            nextPosition = - 1;
            delimsChanged = false;
            length = 0;
            delimiters = " \t\n\r\f";
            returnDelims = false;
            skipDelimiters = true;
        }

        public void ye(string str, string delims)
        {
            position = 0;
            nextPosition = - 1;
            delimsChanged = false;
            text = str;
            length = text.Length;
            delimiters = delims;
            returnDelims = false;
            SetMaxDelimiter();
        }
        
        public string t()
        {
            return Q();
        }

        /// <summary>
        /// Stores the largest delimiter character so scans can reject any higher character without
        /// searching the delimiter string.
        /// </summary>
        void SetMaxDelimiter()
        {
            if (delimiters == null)
                maxDelimiter = '\u0000';
            else
            {
                char max = '\u0000';
                for (int index = 0; index < delimiters.Length; index++)
                {
                    char ch = delimiters[index];
                    if (max < ch)
                        max = ch;
                }
                maxDelimiter = max;
            }
        }

        internal Mvv(string str, string delims, bool returnDelimiters)
        {
            position = 0;
            nextPosition = - 1;
            delimsChanged = false;
            text = str;
            length = str.Length;
            delimiters = delims;
            returnDelims = returnDelimiters;
            SetMaxDelimiter();
            skipDelimiters = true;
        }

        int SkipDelimiters(int start)
        {
            if (delimiters == null)
                delimiters = "";

            int index = start;
            if (!skipDelimiters)
                return index;
            // With returnDelims on, nothing is skipped, so a delimiter becomes its own token
            // instead.
            while (!returnDelims && index < length)
            {
                char ch = text[index];
                if (ch > maxDelimiter || delimiters.IndexOf(ch) < 0)
                    break;
                index++;
            }
            return index;
        }

        int ScanToken(int start)
        {
            int index;
            for (index = start; index < length; index++)
            {
                char ch = text[index];
                if (ch <= maxDelimiter && delimiters.IndexOf(ch) >= 0)
                    break;
            }
            // A zero-length token starting on a delimiter while delimiters are returned takes the
            // delimiter itself as a one-character token, e.g. "," in "a,b" with delimiter ",".
            if (returnDelims && start == index)
            {
                char ch = text[index];
                if (ch <= maxDelimiter && delimiters.IndexOf(ch) >= 0)
                    index++;
            }
            return index;
        }

        public bool V()
        {
            nextPosition = SkipDelimiters(position);
            return nextPosition < length;
        }
        
        public string Q()
        {
            position = (nextPosition >= 0 && !delimsChanged) ? nextPosition : SkipDelimiters(position);
            delimsChanged = false;
            nextPosition = - 1;
            if (position >= length)
                return "";
            
            int start = position;
            position = ScanToken(position);
            // With skipping off, position steps past the single delimiter that ended the token and
            // that delimiter is left out of the result; in "a,,b" the second call passes start 2
            // and end 2, a zero-length range between the commas.
            if (!skipDelimiters)
            {
                position++;
                return SNF.bb(text, start, position - 1);
            }
            return SNF.bb(text, start, position);
        }
        
        public override bool ex()
        {
            return V();
        }
        
        public override object eF()
        {
            return Q();
        }

        public void bN(bool value)
        {
            skipDelimiters = value;
        }
        bool skipDelimiters = true;
        int position, nextPosition, length;
        string text;
        string delimiters;
        bool returnDelims, delimsChanged;
        char maxDelimiter;
    }
}
