/*
 * Event arguments pairing a source, set in the constructor, with a value exposed by GetValue.
 */
using System;

namespace QueryEngine
{
    class ValueArgs<TSource, TValue> : EventArgs
    {
        private TSource source;
        private TValue value;

        public ValueArgs(TSource source)
        {
            this.source = source;
        }

        public TValue GetValue() => value;
    }
}
