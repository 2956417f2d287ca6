/*
 * Splits a string into tokens separated by any character of a delimiter set, and can optionally
 * return each delimiter as its own one-character token. V finds and caches the start of the next
 * token. N reuses that cached start, scans to the next delimiter and cuts out the token between.
 * GU and Gn map onto V and N, so the tokenizer can stand in for a ListEnumerator.
 */
namespace quatedor {
    using System;
    internal sealed class StringTokenizer : ListEnumerator {
        private int position;
        private int nextStart;
        private int length;
        private string text;
        private string delimiters;
        private bool returnDelimiters;
        private bool delimitersChanged;
        private char maxDelimiter;
        /// <summary>
        /// Caches the highest delimiter character so that scans can reject any larger character
        /// without searching the delimiter string.
        /// </summary>
        private void ComputeMaxDelimiter() {
            if (this.delimiters == null) {
                maxDelimiter = '\0';
            } else {
                char max = '\0';
                for (int index = 0; index < this.delimiters.Length; index++) {
                    char current = this.delimiters[index];
                    if (max < current) {
                        max = current;
                    }
                }
                maxDelimiter = max;
            }
        }
        internal StringTokenizer(string text, string delimiters, bool returnDelimiters) {
            this.position = 0;
            this.nextStart = -1;
            this.delimitersChanged = false;
            if (text == null) {
                text = "";
            }
            this.text = text;
            this.length = text.Length;
            this.delimiters = delimiters;
            this.returnDelimiters = returnDelimiters;
            this.ComputeMaxDelimiter();
        }
        internal StringTokenizer(string text, string delimiters) : this(text, delimiters, false) {
        }
        /// <summary>
        /// When delimiters are returned nothing is skipped, because each delimiter must come back
        /// as a token. A null delimiter set throws here, before any scan.
        /// </summary>
        private int SkipDelimiters(int start) {
            int index;
            if (this.delimiters == null) {
                throw new System.NullReferenceException();
            }
            for (index = start; !this.returnDelimiters && index < this.length; index++) {
                char current = this.text[index];
                if (current > maxDelimiter || this.delimiters.IndexOf(current) < 0) {
                    break;
                }
            }
            int result = index;
            return result;
        }
        private int ScanToken(int start) {
            int index;
            for (index = start; index < this.length; index++) {
                char current = this.text[index];
                if (current <= maxDelimiter && this.delimiters.IndexOf(current) >= 0) {
                    break;
                }
            }
            // A scan that stops at once on a delimiter yields that single delimiter as the token.
            // For example, "a,b" with delimiter "," gives "a", ",", "b".
            if (this.returnDelimiters && start == index) {
                char current = this.text[index];
                if (current <= maxDelimiter && this.delimiters.IndexOf(current) >= 0) {
                    index++;
                }
            }
            int result = index;
            return result;
        }
        internal bool V() {
            this.nextStart = this.SkipDelimiters(this.position);
            bool hasMore = this.nextStart < this.length;
            return hasMore;
        }
        internal string N() {
            // The start cached by V is used unless none is cached (-1) or delimitersChanged is
            // set. For example, for "a,,b" without returned delimiters, the second call skips both
            // commas and yields "b"; with nothing left, a plain Exception is thrown.
            this.position = this.nextStart < 0 || this.delimitersChanged ? this.SkipDelimiters(this.position) : this.nextStart;
            this.delimitersChanged = false;
            this.nextStart = -1;
            if (this.position >= this.length) {
                throw new System.Exception();
            }
            int start = this.position;
            this.position = this.ScanToken(this.position);
            string token = this.text.Substring(start, this.position - start);
            return token;
        }
        public override bool GU() {
            return this.V();
        }
        public override object Gn() {
            object token = this.N();
            return token;
        }
    }
}
