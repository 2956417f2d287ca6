namespace ApiScript.Translation {

        /**
     * Allows normal queries.
     */
    internal sealed class PooledCursorFactory : CursorFactory {
        /**
         * Field path tree of the query.
         */
        private readonly FieldPathNode node;

        /**
         * Cache shared by the created writers.
         */
        private readonly ByteKeyedCache cache;

        /**
         * Constructor.
         *
         * @param settings Settings of the connection.
         * @param node     Field path tree of the query.
         */
        protected internal PooledCursorFactory(ConnectionSettings settings, FieldPathNode node) {
            context = settings;
            this.node = node;
            // A single cache is shared by every writer this factory creates, across batches.
            cache = new ByteKeyedCache();
        }

        /**
         * Creates the writer for the given buffer.
         * @return The writer.
         */
        internal override ValueWriterBase CreateCursor(IMessageBuffer buffer) {
            ValueWriterBase result = new ContextualJsonWriter(context, buffer, node, cache);
            return result;
        }
    }
}
