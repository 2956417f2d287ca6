/*
 * Wraps another reader so that it reports no rows: HasCurrent, MoveNext and GetHasRows return
 * false. Column list, values, result count, schema and Close are forwarded to the wrapped reader,
 * so the column shape survives while nothing is yielded.
 */
using CalendarEvents;
using System.Collections.Generic;
using System.Data;

namespace TorreDex
{
    internal sealed class OdbcEmptyResult : ReaderBase
    {
        /// <summary>
        /// Closing this wrapper closes the wrapped reader too.
        /// </summary>
        private ReaderBase inner;

        public OdbcEmptyResult(ReaderBase inner)
        {
            this.inner = inner;
        }

        public override List<AttributeItemBase> GetColumnList()
        {
            return this.inner.GetColumnList();
        }

        public override object GetValue(int ordinal)
        {
            return this.inner.GetValue(ordinal);
        }

        public override bool HasCurrent()
        {
            return false;
        }

        public override bool MoveNext()
        {
            return false;
        }

        public override void Close()
        {
            this.inner.Close();
        }

        public override bool GetHasRows()
        {
            return false;
        }

        public override int GetResultCount()
        {
            return this.inner.GetResultCount();
        }

        public override DataTable GetScriptSchema()
        {
            return this.inner.GetScriptSchema();
        }
    }
}
