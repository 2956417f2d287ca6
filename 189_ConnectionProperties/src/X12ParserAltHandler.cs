/*
 * A handler that behaves like X12ParserHandler but selects standard 1 once construction finishes.
 */
using System;

namespace ConnectionProperties 
{
    sealed class X12ParserAltHandler : X12ParserHandler
    {
        public X12ParserAltHandler(Object listenerSource, Object options) : base(listenerSource, options)
        {
            // The base constructor has already applied standard 0, so this call replaces it, and
            // SetStandard reconfigures the writer for the new active rule.
            this.SetStandard(1);
        }
    }
}
