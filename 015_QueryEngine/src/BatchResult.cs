/*
 * Records the outcome of one stored batch row: an affected-row value starting at 0 and an optional
 * exception, both set after execution and read back by index through MemoryTableCommand.
 */
using System;

namespace QueryEngine
{
    internal class BatchResult
    {
        private ColumnCheck command;
        private int affectedRows;
        private Exception error;

        public BatchResult(ColumnCheck command)
        {
            this.command = command;
            affectedRows = 0;
        }

        public void SetAffectedRows(int count)
        {
            affectedRows = count;
        }

        public void SetError(Exception exception)
        {
            error = exception;
        }

        public int GetAffectedRowCount()
        {
            return affectedRows;
        }

        public Exception GetError()
        {
            return error;
        }
    }
}
