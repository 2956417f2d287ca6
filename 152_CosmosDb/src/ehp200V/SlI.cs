/*
 * Builds CQ errors through dj.k using the shared instance L. S swaps a message for its entry in
 * messages when the kind is dj.K.
 */
using System;
using System.Resources;

namespace ehp200V
{
    internal class SlI : h
    {
        public static SlI L = new SlI();
        private gna<string, string> messages;

        protected internal SlI()
        {
            messages = new gna<string, string>();
            messages.B("Column {0} is required", "");
            messages.B("Operator {0} not supported", "");
        }

        public static CQ U(string code, string message, params object[] args)
        {
            CQ rval = dj.k(L, code, message, args);
            return rval;
        }

        public string S(string kind, string message)
        {
            string rval = message;
            // Only kind dj.K is looked up. A found text replaces the message only when dZ.rK
            // returns false for it; otherwise the message passes through unchanged.
            if (kind.Equals(dj.K))
            {
                string localized = messages.c(message);
                if (!dZ.rK(localized))
                    rval = localized;
            }
            return rval;
        }
    }
}
