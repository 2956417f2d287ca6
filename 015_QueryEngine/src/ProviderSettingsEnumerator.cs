/*
 * Declares the state of a partial non-generic IEnumerator: five readonly string arrays, plus an
 * items array, the current item, an index, a length and a finished flag.
 */
using System.Collections;

namespace QueryEngine
{
    internal partial class ProviderSettingsEnumerator : IEnumerator
    {
        internal readonly string[] Keywords;
        internal readonly string[] Operators;
        internal readonly string[] Symbols;
        internal readonly string[] Delimiters;
        internal readonly string[] Literals;
        private string currentItem;
        private int index;
        private int length;
        private readonly string[] items;
        private bool finished;
    }
}
