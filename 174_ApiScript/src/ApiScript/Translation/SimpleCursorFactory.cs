namespace ApiScript.Translation {

        /**
         * Creates JSON writers for the reply documents.
         */
    internal sealed class SimpleCursorFactory : CursorFactory {
        /// <summary>
        /// Writers from this factory store documents as JSON.
        /// </summary>
        public SimpleCursorFactory(ConnectionSettings settings) {
            context = settings;
        }

        /**
         * Creates the writer for the given buffer.
         * @return The writer.
         */
        internal override ValueWriterBase CreateCursor(IMessageBuffer buffer) {
            ValueWriterBase result = new JsonStreamWriter(context, buffer);
            return result;
        }
    }
}
