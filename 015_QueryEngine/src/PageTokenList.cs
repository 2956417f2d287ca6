/*
 * Collects page tokens for draining: TakeTokens hands back the list's contents as the array from
 * p() and then empties the list, while Close only empties it.
 */
using System;

namespace QueryEngine {
    internal class PageTokenList : ICloseable {
        public string[] TakeTokens() {
            String[] a = this.tokens.p();
            this.tokens.Clear();
            String[] c = a;
            return c;
        }

        public void Close() {
            this.tokens.Clear();
        }

        #region Private
        private Off<String> tokens = new Off<String>();
        #endregion // Private
    }
}
