namespace QueryRewriting
{
    /// <summary>
    /// Implementing a lock context object which hands out the same lock object for every request.
    /// </summary>
    internal sealed class PlaceholderReader : RefCountedReader
    {
        /// <summary>
        /// Holds the single lock object which is handed out for every request.
        /// </summary>
        private readonly object sharedLock = new object();

        /// <summary>
        /// The place where all threads wait before entering the protected area of the code. For the singleton
        /// this is only a dummy instance which returns an singleton.
        /// </summary>
        /// <param name="type">The object type which forms the context object.</param>
        /// <param name="catalog">The catalog which forms the context object.</param>
        /// <param name="schema">The schema which forms the context object.</param>
        /// <param name="table">The table or object which forms the context object.</param>
        /// <returns>The context object to use for the code section.</returns>
        public override object InvokeFirst(string type, string catalog, string schema, string table)
        {
            // Every request, whatever its type, catalog, schema or object, gets the same object,
            // so all callers locking on it are serialised against each other rather than per
            // object.
            object result = this.sharedLock;
            return result;
        }

        /// <summary>
        /// Free a lock which was previously obtained. Note this is for the singleton only.
        /// </summary>
        /// <param name="type">The object type which forms the context object.</param>
        /// <param name="catalog">The catalog which forms the context object.</param>
        /// <param name="schema">The schema which forms the context object.</param>
        /// <param name="table">The table or object which forms the context object.</param>
        /// <returns>The context object to use for the code section.</returns>
        public override object InvokeSecond(string type, string catalog, string schema, string table)
        {
            // Freeing hands back the very same shared object as obtaining does; the arguments are
            // never looked at.
            object result = this.sharedLock;
            return result;
        }
    }
}
