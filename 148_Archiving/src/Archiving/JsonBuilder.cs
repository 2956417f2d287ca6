/*
 * Renders the collected nodes into one string by calling each node's n with the same HtmlWriter
 * and includeEmptyRoot, in list order, and returns an empty string when the combined output is
 * exactly "[]" or "{}".
 */
using System;
namespace Archiving {
    internal class JsonBuilder
    {
        private CookieCollection nodes;
        protected internal bool useIndent = false;
        protected internal bool escapeUnicode = false;
        protected internal bool includeEmptyRoot = true;

        public JsonBuilder()
        {
            nodes = new CookieCollection();
        }

        public override string ToString()
        {
            HtmlWriter writer = new HtmlWriter();
            {
                int index = 0;
                while (index < nodes.aR())
                {
                    ((Vr)nodes.V(index)).n("", writer, this.includeEmptyRoot);
                    index++;
                }
            }

            string result;
            // Only an exact "[]" or "{}" collapses to empty; any other output, including one with
            // extra whitespace, is returned as written.
            if (writer.ToString().Equals("[]") || writer.ToString().Equals(
                "{}"
            ))
            {
                result = "";
            }

            else
            {
                result = writer.ToString();
            }

            return result;
        }
    }
}
