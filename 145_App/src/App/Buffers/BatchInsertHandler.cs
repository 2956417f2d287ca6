namespace App.Buffers {
    using System;

    /// <summary>
    /// Runs an operation, collects the returned rows and reports the affected row count
    /// </summary>
    internal class BatchInsertHandler : ICommandHandler, IBatchCallback {
        /// Describe if we should request affected rows from the backend
        private readonly bool requestAffectedRows;

        /// Restful operation to perform once gathered data. 
        private ICommandHandler operation;

        /// Collect row content when streaming the data
        private IntList<IRowResult> records;

        /// <inherits/>
        public void Execute(IRowSource source) {
            // note, bind parameters are empty
            IRowResult row = YHv.g();
            StringHelper.Hi(source.fb(), row, false);
            // Marks the inner operation's row so that it reports records affected.
            row.lp("FromRecordsAffected", "true");
            source.Ef((ICommandHandler)operation, row, (IBatchCallback)this);
            // When affected rows are requested but the operation returned no rows, the count is
            // reported as 1.
            if (requestAffectedRows && records.qX() == 0) {
                BatchInsertHandler.WriteAffectedRows(source, 1);
            } else {
                BatchInsertHandler.WriteAffectedRows(source, records.qX());
            }
            // the collected rows are played back to the ResultSet
            BatchInsertHandler.WriteRecords(source, records);
        }

        public static void WriteRecords(IRowSource source, IntList<IRowResult> rows) {
            ItemEnumerator<IRowResult> items = rows.L();
            try {
                while (true == items.MoveNext()) {
                    IRowResult row = items.get_Current();
                    ColumnMetadataWriter.CopyRow(row, source.fG());
                    source.fX();
                }
            } finally {
                if (items != null) {
                    ((System.IDisposable)items).Dispose();
                }
            }
        }

        public static void WriteAffectedRows(IRowSource source, int count) {
            IRowResult row = source.fG();
            // The count goes into its own row under "@affectedrows".
            row.lp("@affectedrows", "" + count);
            source.fX();
        }

        /// Metadata lookup
        public string GetCommandText() {
            string commandText = null;
            return commandText;
        }

        /// <inherits/>
        public void AddRecord(IRowResult record) {
            records.Add(record);
        }
    }
}
