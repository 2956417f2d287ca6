/*
 * Per-query settings shared by the row readers.
 */
namespace App.Failures
{
    sealed class QueryOptions
    {
        public int SkipRows = 0;
        /// <summary>
        /// -1 turns off the row limit checked in MoveNext.
        /// </summary>
        public int MaxRows = -1;
        /// <summary>
        /// The upper bound on rows gathered in one buffer refill.
        /// </summary>
        public int BatchSize = 1024;
        public string CommandText;
        public ReadFlags Flags = new ReadFlags();
    }
}
