/*
 * Orders PriorityComparer instances: a preferred item comes before a non-preferred one, and ties
 * are settled by VA on the lowered values. A pair where either argument is not a PriorityComparer
 * compares as equal.
 */
using System.Collections.Generic;
namespace JiraConnector
{
    using System.Collections;
    using System.Data;

    internal class PriorityComparer: System.Collections.IComparer {
        public int Compare(object a, object b) {
            var result = 0;
            if (a is PriorityComparer && b is PriorityComparer) {
                var first = (PriorityComparer)a;
                var second = (PriorityComparer)b;
                // A negative result places a before b, as IComparer defines, so preferred items
                // sort first.
                if (first.isPreferred && !second.isPreferred) {
                    result = -1;
                } else if (!first.isPreferred && second.isPreferred) {
                    result = 1;
                } else {
                    string text = first.GetValue().ToLower();
                    string text2 = second.GetValue().ToLower();
                    result = ConnectionStringParser.VA(text, text2);
                }
            }
            return result;
        }

        public string GetValue() {
            string text = value;
            return text;
        }

        private readonly bool isPreferred;

        private readonly string value;
    }
}
