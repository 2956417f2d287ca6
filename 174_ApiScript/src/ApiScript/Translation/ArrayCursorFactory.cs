namespace ApiScript.Translation {

        /**
     * Creates writers for the given column schema.
     */
    internal sealed class ArrayCursorFactory : CursorFactory {
        private readonly FieldPathNode[] columns;

        /**
         * Constructor.
         *
         * @param settings Settings of the connection.
         * @param columns  The column schema.
         */
        protected internal ArrayCursorFactory(ConnectionSettings settings, FieldPathNode[] columns) {
            context = settings;
            this.columns = columns;
        }

        /**
         * Creates the writer for the given buffer.
         */
        internal override ValueWriterBase CreateCursor(IMessageBuffer buffer) {
            // Rows are laid out in the order of the given column nodes.
            ValueWriterBase result = new RowWriter(context, buffer, columns);
            return result;
        }
    }
}
