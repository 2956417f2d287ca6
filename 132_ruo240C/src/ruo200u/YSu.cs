/*
 * Splits a string into tokens separated by any character of a delimiter set, using a
 * peek-then-take protocol. j reports whether another token exists and caches where it starts, W
 * returns the token and advances, and Qf and QB expose the same pair through the YXR base.
 * returnDelimiters makes each delimiter its own one-character token, and turning skipDelimiters
 * off keeps empty fields between adjacent delimiters. When tokens run out, W returns an empty
 * string, not null.
 */
using System;
namespace ruo200u
{
    internal sealed class YSu : YXR
    {
        private int position;
        private int peekedPosition;
        private int length;
        private string text;
        private string delimiters;
        private bool returnDelimiters;
        private bool pendingChange;
        /// <summary>
        /// Largest character in delimiters; any text character above it is ruled out as a delimiter
        /// without searching the set.
        /// </summary>
        private char highestDelimiter;
        internal YSu()
        {
            this.M();
        }
        /// <summary>
        /// Resets to an empty text with whitespace delimiters; highestDelimiter is not recomputed
        /// here.
        /// </summary>
        public void M()
        {
            text = "";
            this.position = 0;
            this.peekedPosition = -1;
            this.pendingChange = false;
            length = 0;
            delimiters = " \t\n\r\u000C";
            this.returnDelimiters = false;
            this.skipDelimiters = true;
        }
        /// <summary>
        /// Starts a new text; returnDelimiters is cleared, but skipDelimiters keeps its current
        /// value.
        /// </summary>
        public void M(string source, string separators)
        {
            this.position = 0;
            this.peekedPosition = -1;
            this.pendingChange = false;
            text = source;
            length = text.Length;
            delimiters = separators;
            this.returnDelimiters = false;
            ComputeHighestDelimiter();
        }
        public string H()
        {
            string token = W();
            return token;
        }
        private void ComputeHighestDelimiter()
        {
            if (delimiters == null)
            {
                highestDelimiter = '\0';
                return;
            }

            char highest = '\0';
            foreach (char candidate in delimiters)
            {
                if (candidate > highest)
                {
                    highest = candidate;
                }
            }
            highestDelimiter = highest;
        }
        internal YSu(string source, string separators, bool includeDelimiters)
        {
            this.position = 0;
            this.peekedPosition = -1;
            this.pendingChange = false;
            text = source;
            length = source.Length;
            delimiters = separators;
            this.returnDelimiters = includeDelimiters;
            ComputeHighestDelimiter();
            this.skipDelimiters = true;
        }
        private bool skipDelimiters = true;
        /// <summary>
        /// With skipping off, returns start unchanged so that an empty field can be produced. With
        /// returnDelimiters on, the loop does not run, because delimiters are tokens then. A null
        /// delimiter set becomes "", which also keeps the IndexOf calls in ScanToken off null.
        /// </summary>
        private int SkipDelimiters(int start)
        {
            if (delimiters == null)
            {
                delimiters = "";
            }

            int index = start;
            if (!this.skipDelimiters)
            {
                return index;
            }

            while (!this.returnDelimiters && index < length)
            {
                char current = text[index];
                if (current > highestDelimiter || delimiters.IndexOf(current) < 0)
                {
                    break;
                }
                index++;
            }
            return index;
        }
        /// <summary>
        /// Runs to the next delimiter or the end of the text. When returnDelimiters is set and
        /// start sits on a delimiter, that one delimiter becomes the token instead of an empty one.
        /// It is only called from W after W has checked start &lt; length, so text[index] here is
        /// in range.
        /// </summary>
        private int ScanToken(int start)
        {
            int index = start;
            while (index < length)
            {
                char current = text[index];
                if (current <= highestDelimiter && delimiters.IndexOf(current) >= 0)
                {
                    break;
                }
                index++;
            }

            if (this.returnDelimiters && start == index)
            {
                char current = text[index];
                if (current <= highestDelimiter && delimiters.IndexOf(current) >= 0)
                {
                    index++;
                }
            }
            return index;
        }
        /// <summary>
        /// Peek: stores the start of the next token for W to reuse.
        /// </summary>
        public bool j()
        {
            this.peekedPosition = SkipDelimiters(this.position);
            bool hasMore = this.peekedPosition < length;
            return hasMore;
        }
        /// <summary>
        /// Example with delimiter "," and skipping off, on "a,,b". The first call scans from 0 to
        /// 1, steps past the comma and passes 0 and 1 to YKd.a. The second starts at 2, stops at
        /// once and passes 2 and 2, an empty field. The third passes 3 and 4. After that, position
        /// is past the length and "" is returned.
        /// </summary>
        public string W()
        {
            this.position = this.peekedPosition >= 0 && !this.pendingChange ? this.peekedPosition : SkipDelimiters(this.position);
            this.pendingChange = false;
            this.peekedPosition = -1;
            if (this.position >= length)
            {
                return "";
            }

            int start = this.position;
            this.position = ScanToken(this.position);
            // Without skipping, position also steps over the delimiter that ended the token, and
            // the end index passed on excludes it.
            if (!this.skipDelimiters)
            {
                this.position++;
                return YKd.a(text, start, this.position - 1);
            }
            return YKd.a(text, start, this.position);
        }
        public void H(bool skip)
        {
            this.skipDelimiters = skip;
        }
        public override bool Qf()
        {
            bool hasMore = j();
            return hasMore;
        }
        public override object QB()
        {
            object token = W();
            return token;
        }
    }
}
