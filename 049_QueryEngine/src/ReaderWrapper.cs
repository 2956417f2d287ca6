/*
 * Wraps another reader and forwards field, value and binding calls to it, while tracking its own
 * row position, which starts at -1. Position -2 is a virtual state just before row 0. SeekRow(-1)
 * or MovePrevious from row 0 enters it, and the next MoveNext returns to row 0, all without moving
 * the inner reader. For example, at row 0, MovePrevious followed by MoveNext leaves the inner
 * reader on row 0 the whole time.
 */
namespace QueryEngine
{
    internal sealed class ReaderWrapper : DbConnection2 {
        private int position;
        private DbConnection2 inner;
        public ReaderWrapper(DbConnection2 source) {
            inner = source;
            position = -1;
        }
        public bool SeekRow(int row) {
            if (row == -1 && position == 0) {
                position = -2;
                return true;
            }
            // The position changes only if the inner reader accepts the seek. Otherwise it keeps
            // its old value and false is returned.
            if (inner != null && inner.SeekRow(row)) {
                position = row;
                return true;
            }
            return false;
        }
        public void Bind(IStateSink sink) {
            inner.Bind(sink);
        }
        public void Reset() {
            inner.Reset();
        }
        public int GetFieldCount() {
            return inner.GetFieldCount();
        }
        public ColumnMetadata[] GetFields() {
            return inner.GetFields();
        }
        public int GetRowCount() {
            return inner.GetRowCount();
        }
        public object GetValue(int index) {
            return inner.GetValue(index);
        }
        public object GetValueAs(int index, int targetType) {
            return inner.GetValueAs(index, targetType);
        }
        public bool MoveNext() {
            if (position == -2) {
                position = 0;
                return true;
            }
            if (inner != null && inner.MoveNext()) {
                position++;
                return true;
            }
            return false;
        }
        public bool MovePrevious() {
            if (position == 0) {
                position = -2;
                return true;
            }
            if (inner.MovePrevious()) {
                position--;
                return true;
            }
            return false;
        }
    }
}
