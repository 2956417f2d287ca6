/*
 * Wraps another result reader, passes every call through to it unchanged, and raises callbacks
 * around row movement and closing. After each successful MoveNext the row callback receives the
 * inner reader, which is now positioned on the new row. One delegate is used for both closing and
 * failure: Close calls it with true and then closes the inner reader, and a MoveNext that throws
 * calls it with false before the exception propagates.
 */
namespace SapConnector
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    internal sealed class NotifyingReader : ResultReaderBase
    {
        private ResultReaderBase reader;
        private Action<IColumnSource> rowCallback;
        private Action<bool> closeCallback;
        private Action<bool> errorCallback;

        internal NotifyingReader(ResultReaderBase reader, Action<IColumnSource> package, Action<bool> close)
        {
            this.reader = reader;
            this.rowCallback = package;
            // Close and error share one delegate, so its bool argument is what tells them apart:
            // true from Close, false from a failing MoveNext.
            this.errorCallback = this.closeCallback = close;
        }

        public override List<IAttributeRow> GetColumnList()
        {
            var columns = this.reader.GetColumnList();

            return columns;
        }

        public override object GetValue(int i)
        {
            var value = this.reader.GetValue(i);

            return value;
        }

        public override bool HasCurrent()
        {
            var hasCurrent = this.reader.HasCurrent();

            return hasCurrent;
        }

        public override bool MoveNext()
        {
            try
            {
                var moved = this.reader.MoveNext();

                if (moved)
                {
                    if (this.rowCallback != null)
                    {
                        // The callback gets the inner reader itself, not this wrapper; the cast
                        // throws InvalidCastException if that reader does not implement
                        // IColumnSource.
                        this.rowCallback((IColumnSource)this.reader);
                    }
                }

                return moved;
            }
            catch (Exception ex)
            {
                // The error callback fires only for exceptions raised inside MoveNext, including
                // ones thrown by the row callback, and the exception is still rethrown.
                if (null != this.errorCallback)
                {
                    this.errorCallback(false);
                }

                throw ex;
            }
        }

        public override void Close()
        {
            if (null != this.closeCallback)
            {
                // The callback runs before the inner reader is closed, so the reader is still open
                // while it runs.
                this.closeCallback(true);
            }

            this.reader.Close();
        }

        public override DataTable GetScriptSchema()
        {
            var schema = this.reader.GetScriptSchema();

            return schema;
        }

        public override bool GetHasRows()
        {
            var hasRows = this.reader.GetHasRows();

            return hasRows;
        }

        public override int GetResultCount()
        {
            var count = this.reader.GetResultCount();

            return count;
        }
    }
}
