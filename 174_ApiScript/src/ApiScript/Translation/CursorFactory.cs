namespace ApiScript.Translation {

    /**
     * Creates the writer that stores the documents of a reply.
     */
    internal abstract class CursorFactory {
        protected internal ConnectionSettings context;

        /// <summary>
        /// Each batch gets its own writer, which fills the given buffer.
        /// </summary>
        internal abstract ValueWriterBase CreateCursor(IMessageBuffer buffer);
    }
}
