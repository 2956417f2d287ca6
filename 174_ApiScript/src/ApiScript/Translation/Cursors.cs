namespace ApiScript.Translation {

    /**
     * Cursor over the documents returned by the server.
     */
    internal sealed class DocumentCursor : ValueConverter, CommandResult {
        /**
         * Cursor provided by the server.
         */
        private readonly ResultEnumeratorBase cursor;

        /**
         * Columns included in the cursor.
         */
        private readonly ColumnDefinition[] columns;

        /**
         * Constructor.
         */
        public DocumentCursor(ColumnDefinition[] columns, ResultEnumeratorBase cursor, ConnectionSettings settings) : base(settings) {
            this.columns = columns;
            this.cursor = cursor;
        }

        /**
         * Check whether the cursor is empty.
         */
        public bool IsEmpty() {
            // Always false, even when the server returned no rows; callers have to call MoveNext
            // to find out.
            bool result = false;
            return result;
        }

        /**
         * Check whether there is a next record in the cursor.
         */
        public bool MoveNext() {
            bool result = this.cursor.MoveNext();
            return result;
        }

        /**
         * Seeking is not supported; always returns false.
         */
        public bool Seek(int position) {
            bool result = false;
            return result;
        }

        /**
         * The cursor is closed and not usable any longer.
         */
        public void Close() {
            // Closing the underlying cursor releases the batches it holds.
            this.cursor.Close();
        }

        /**
         * Gets all of columns information in the cursor.
         * @return all of columns information in the cursor.
         */
        public ColumnDefinition[] GetDocuments() {
            ColumnDefinition[] result = columns;
            return result;
        }

        /**
         * Gets the value acquired from the specified column position in the cursor.
         */
        public object GetValue(int column) {
            // Uses the type the column declares; GetValueAt allows a caller to request another
            // type.
            int dataType = columns[column].Q();
            object result = this.GetValueAt(column, dataType);
            return result;
        }

        /**
         * Gets the value acquired from the column position and the data type specified in the cursor.
         */
        public object GetValueAt(int column, int dataType) {
            object result = ConvertValue(columns[column], dataType, this.cursor.GetValue(column));
            // Date results are converted to GMT only when the connection settings request it.
            if (result is BsonDateTime && Context.ConvertDateTimeToGmt) {
                result = ((BsonDateTime)result).HJ();
            }
            return result;
        }

        /**
         * The number of columns in the cursor can be obtained.
         */
        public int Count() {
            int result = columns.Length;
            return result;
        }

        /**
         * Gets the current position in the cursor.
         *
         * @return Always -1.
         */
        public int GetPosition() {
            int result = -1;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void SetOptions(Mq options) {
            // Do nothing.
        }
    }

    /**
     * Empty cursor returned for commands without a result.
     */
    internal sealed class EmptyCursor : CommandResult {
        /**
         * Columns included in the cursor.
         */
        private readonly ColumnDefinition[] columns;

        /**
         * Constructor.
         */
        public EmptyCursor() : this(new ColumnDefinition[0]) { }

        /**
         * Constructor.
         */
        public EmptyCursor(ColumnDefinition[] columns) {
            // The columns are returned by GetDocuments, but MoveNext always returns false, so no
            // row is ever read.
            this.columns = columns;
        }

        /**
         * @See CommandResult
         */
        public bool IsEmpty() {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool MoveNext() {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool Seek(int position) {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void Close() {
            // Do nothing
        }

        /**
         * @See CommandResult
         */
        public ColumnDefinition[] GetDocuments() {
            ColumnDefinition[] result = columns;
            return result;
        }

        /**
         * @See CommandResult
         */
        public object GetValue(int column) {
            object result = null;
            return result;
        }

        /**
         * @See CommandResult
         */
        public object GetValueAt(int column, int dataType) {
            object result = null;
            return result;
        }

        /**
         * @See CommandResult
         * @return 0
         */
        public int Count() {
            int result = 0;
            return result;
        }

        /**
         * @See CommandResult
         * @return 0
         */
        public int GetPosition() {
            // Returns 0 here, whereas the other cursors return -1.
            int result = 0;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void SetOptions(Mq options) {
            // Do nothing.
        }
    }

    /**
     * Cursor over a command reply whose values start at an offset.
     */
    internal sealed class OffsetCursor : ValueConverter, CommandResult {
        /**
         * Cursor object.
         */
        private readonly ResultEnumeratorBase cursor;

        /**
         * Columns information of the result of a command execution.
         */
        private readonly ColumnDefinition[] columns;

        /**
         * Offset of the first value in a row.
         */
        private readonly int offset;

        /**
         * Constructor.
         */
        public OffsetCursor(ColumnDefinition[] columns, ResultEnumeratorBase cursor, int offset, ConnectionSettings settings) : base(settings) {
            // The offset lets the columns skip leading values in each row of the command reply.
            this.columns = columns;
            this.cursor = cursor;
            this.offset = offset;
        }

        /**
         * @See CommandResult
         */
        public bool IsEmpty() {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool MoveNext() {
            bool result = cursor.MoveNext();
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool Seek(int position) {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void Close() {
            cursor.Close();
        }

        /**
         * @See CommandResult
         */
        public ColumnDefinition[] GetDocuments() {
            ColumnDefinition[] result = columns;
            return result;
        }

        /**
         * @See CommandResult
         */
        public object GetValue(int column) {
            int dataType = columns[column].Q();
            object result = this.GetValueAt(column, dataType);
            return result;
        }

        /**
         * @See CommandResult
         */
        public object GetValueAt(int column, int dataType) {
            // The column index is shifted by offset before reading the row; with an offset of 2,
            // column 0 reads value 2.
            object result = ConvertValue(columns[column], dataType, cursor.GetValue(column + offset));
            if (result is BsonDateTime && this.Context.ConvertDateTimeToGmt) {
                result = ((BsonDateTime)result).HJ();
            }
            return result;
        }

        /**
         * @See CommandResult
         */
        public int Count() {
            int result = columns.Length;
            return result;
        }

        /**
         * @See CommandResult
         * @return -1
         */
        public int GetPosition() {
            int result = -1;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void SetOptions(Mq options) {
            // Do nothing.
        }
    }

    /**
     * Cursor over the server's reply data that can be rewound.
     */
    internal sealed class LiveCursor : ValueConverter, CommandResult, zx {
        /**
         * Cursor object.
         */
        private readonly ResultEnumeratorBase cursor;

        /**
         * Array of column.
         */
        private readonly ColumnDefinition[] columns;

        /**
         * Constructor.
         */
        public LiveCursor(ColumnDefinition[] columns, ResultEnumeratorBase cursor, ConnectionSettings settings) : base(settings) {
            this.columns = columns;
            this.cursor = cursor;
        }

        /**
         * @See zx
         */
        public bool HasValueAt(int position) {
            // Only sets the position inside the current batch; it always returns true and checks
            // no bounds.
            bool result = cursor.SeekTo(position);
            return result;
        }

        /**
         * @See zx
         */
        public int GetBatchSize() {
            // The row count of the current batch; reading it may fetch that batch first.
            int result = cursor.Count();
            return result;
        }

        /**
         * @See zx
         */
        public void SetBatchSize(int size) {
            // Do nothing
        }

        /**
         * @See zx
         */
        public int GetFlags() {
            int result = 0;
            return result;
        }

        /**
         * @See zx
         */
        public bool MoveToFirst() {
            // Succeeds only when the underlying fetcher keeps its batches.
            bool result = cursor.SeekToStart();
            return result;
        }

        /**
         * @See zx
         */
        public bool Rewind() {
            // Moves on to the next kept batch, not back to the first.
            bool result = cursor.Rewind();
            return result;
        }

        /**
         * @See zx
         */
        public bool IsLive() {
            bool result = true;
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool IsEmpty() {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool MoveNext() {
            bool result = cursor.MoveNext();
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool Seek(int position) {
            // Only -1 is supported and means the first batch; any other position fails.
            bool result = (-1 == position) ? this.MoveToFirst() : false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void Close() {
            cursor.Close();
        }

        /**
         * Gets all of columns information in the cursor.
         * @return all of columns information in the cursor.
         */
        public ColumnDefinition[] GetDocuments() {
            ColumnDefinition[] result = this.columns;
            return result;
        }

        /**
         * Gets the value acquired from the specified column position in the cursor.
         */
        public object GetValue(int column) {
            int dataType = this.columns[column].Q();
            object result = this.GetValueAt(column, dataType);
            return result;
        }

        /**
         * Gets the value acquired from the column position and the data type specified in the cursor.
         */
        public object GetValueAt(int column, int dataType) {
            object result = ConvertValue(this.columns[column], dataType, cursor.GetValue(column));
            if (result is BsonDateTime && Context.ConvertDateTimeToGmt) {
                result = ((BsonDateTime)result).HJ();
            }
            return result;
        }

        /**
         * The number of columns in the cursor can be obtained.
         */
        public int Count() {
            int result = this.columns.Length;
            return result;
        }

        /**
         * @See CommandResult
         * @return -1
         */
        public int GetPosition() {
            int result = -1;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void SetOptions(Mq options) {
            // Do nothing.
        }
    }

    /**
     * A class that represents a virtual cursor.
     */
    internal sealed class ProjectedCursor : CommandResult {
        private readonly CommandResult inner;
        private ColumnDefinition[] columns;

        /**
         * Constructor
         *
         * @param inner   The cursor holding the values.
         * @param fields  The projected fields.
         */
        public ProjectedCursor(CommandResult inner, DocumentList<Document> fields) {
            this.inner = inner;
            // There is one column per projected field, so the inner cursor must have at least that
            // many columns or source[j] goes out of range.
            this.columns = new ColumnDefinition[fields.j()];

            ColumnDefinition[] source = this.inner.GetDocuments();
            for (int j = 0; j < columns.Length; j++) {
                // The table name and schema come from the field's table reference if it has one,
                // otherwise from the source column; all other metadata is copied.
                ColumnDefinition2 column = new ColumnDefinition2(source[j].c(), source[j].K(), source[j].y(),
                        fields.c(j).RN() != null ? fields.c(j).RN().E() : source[j].t(),
                        fields.c(j).RN() != null ? fields.c(j).RN().G() : source[j].pl(),
                        fields.c(j).K(),  fields.c(j).n(),
                        source[j].Q(), source[j].d(), source[j].v(), source[j].A(), source[j].s(), source[j].f(), source[j].z(), source[j].gc(),
                        source[j].gK(), source[j].gy(), source[j].gt(), source[j].gU(), source[j].gQ(), source[j].gd(), ColumnMetaFactory.y(source[j]));
                columns[j] = column;
            }
        }

        /**
         * @See CommandResult
         */
        public bool IsEmpty() {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool MoveNext() {
            bool result = inner.MoveNext();
            return result;
        }

        /**
         * @See CommandResult
         */
        public bool Seek(int position) {
            bool result = false;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void Close() {
            inner.Close();
        }

        /**
         * @See CommandResult
         */
        public ColumnDefinition[] GetDocuments() {
            ColumnDefinition[] result = this.columns;
            return result;
        }

        /**
         * @See CommandResult
         */
        public object GetValue(int column) {
            // Values are read by the same index from the inner cursor, so field j must correspond
            // to inner column j.
            object result = inner.GetValue(column);
            return result;
        }

        /**
         * @See CommandResult
         */
        public object GetValueAt(int column, int dataType) {
            object result = inner.GetValueAt(column, dataType);
            return result;
        }

        /**
         * @See CommandResult
         */
        public int Count() {
            int result = this.columns.Length;
            return result;
        }

        /**
         * @See CommandResult
         * @return -1
         */
        public int GetPosition() {
            int result = -1;
            return result;
        }

        /**
         * @See CommandResult
         */
        public void SetOptions(Mq options) {
            // Do nothing.
        }
    }

}
