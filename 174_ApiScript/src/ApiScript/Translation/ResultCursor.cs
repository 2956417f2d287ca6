/*
 * Serves rows from a ResultBatch. MoveNext advances position through Segments, and GetValue or
 * ConvertValue reads the current item's entry for a column by name. That entry is converted with
 * SerializerOptions.W.SD using the column's type code. position starts at -1, so MoveNext must
 * succeed before any value is read.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class ResultCursor : CommandResult
    {
        private readonly ResultBatch batch = null;
        public ResultCursor(ResultBatch d)
            : this(d, false)
        {
        }

        public ResultCursor(ResultBatch d, bool e)
        {
            batch = d;
            // rowCount is fixed at construction, while MoveNext uses the live Segments count.
            rowCount = d.Segments.Fx();
            this.isStreaming = e;
        }

        public bool HasTailable()
        {
            return false;
        }

        public bool MoveNext()
        {
            var hasNext = position + 1 < batch.Segments.Fx();
            if (hasNext)
            {
                ++position;
            }
            return hasNext;
        }

        public bool TrySkip(int d)
        {
            return false;
        }

        public void ResetCursor()
        {

        }

        public ColumnDefinition[] GetRows()
        {
            return this.batch.Rows;
        }

        public Object GetValue(int d)
        {
            var column = batch.Rows[d];
            return this.ConvertValue(d, column.Q());
        }

        public Object ConvertValue(int d, int e)
        {
            var item = this.batch.Segments.xp(position);
            var column = batch.Rows[d];
            // The item is looked up by the column's U() passed through StringHelper.Jx, not by
            // ordinal.
            var name = StringHelper.Jx(column.U());

            String g = item.NZ(name);
            Object value = SerializerOptions.W.SD(g, e, 255);
            return value;
        }

        public int GetColumnCount()
        {
            return batch.Rows.Length;
        }

        public int GetLimit()
        {
            // Streaming cursors report -1 instead of a row count.
            return this.isStreaming ? -1 : rowCount;
        }

        public void ApplyOptions(Mq d)
        {

        }

        public static readonly string IndexField = "index";
        public static readonly string CodeField = "code";
        public static readonly string ErrorMessageField = "errmsg";

        private int rowCount = 0;
        private int position = -1;
        private bool isStreaming = false;
    }
}
