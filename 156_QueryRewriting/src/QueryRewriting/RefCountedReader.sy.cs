namespace QueryRewriting
{
    /// <summary>
    /// Base class for lock contexts. A lock context hands out the lock object to use for a given
    /// object type, catalog, schema and object, and keeps track of how often it is in use.
    /// </summary>
    internal abstract class RefCountedReader : IFunctionInvoker
    {
        /// <summary>
        /// Counts how often this lock context is in use.
        /// </summary>
        private int usageCount = 0;

        /// <summary>
        /// The place where all threads wait before entering the protected area of the code. The returned
        /// object the users has to use for to lock the object, till its done.
        /// </summary>
        /// <param name="type">The object type which forms the context object.</param>
        /// <param name="catalog">The catalog which forms the context object.</param>
        /// <param name="schema">The schema which forms the context object.</param>
        /// <param name="table">The table or object which forms the context object.</param>
        /// <returns>The context object to use for the code section.</returns>
        public abstract object InvokeFirst(string type, string catalog, string schema, string table);

        /// <summary>
        /// Free a lock which was previously obtained.
        /// </summary>
        /// <param name="type">The object type which forms the context object.</param>
        /// <param name="catalog">The catalog which forms the context object.</param>
        /// <param name="schema">The schema which forms the context object.</param>
        /// <param name="table">The table or object which forms the context object.</param>
        /// <returns>The context object to use for the code section.</returns>
        public abstract object InvokeSecond(string type, string catalog, string schema, string table);

        /// <summary>
        /// this will increase the number which keeps track of how often the application have been using
        /// this context. This information is used for housekeeping.
        /// </summary>
        public void AddRef()
        {
            // Interlocked makes the increment atomic, so concurrent callers on different threads
            // never lose a count the way a plain ++ could.
            System.Threading.Interlocked.Increment(ref this.usageCount);
        }

        /// <summary>
        /// this will deincrease the number which keeps track of how often the application have been using
        /// this context. This information is used for housekeeping.
        /// </summary>
        /// <returns>The latest data for the counter.</returns>
        public int Release()
        {
            // The decrement is done in a thread safe manner.
            int count = System.Threading.Interlocked.Decrement(ref this.usageCount);
            // The returned value is the count after this decrement, so a caller that sees zero
            // knows it dropped the last use; the shown code does not stop the count going below
            // zero when Release is called more often than AddRef.
            return count;
        }
    }
}
