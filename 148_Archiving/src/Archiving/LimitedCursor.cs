/*
 * Wraps a CacheReader so that forward movement stops after a fixed number of rows, keeping a local
 * position count next to the inner cursor. Column and value reads pass straight through. MoveNext
 * checks the limit before moving the inner cursor. MovePrevious moves the inner cursor first and
 * steps the local count back only if that succeeds, so the count never drops below zero.
 */
namespace Archiving {
    internal class LimitedCursor : CacheReader {
        public LimitedCursor(CacheReader a, int c) {
            // A negative limit is treated as zero, which makes every MoveNext and SkipTo fail.
            if (c < 0) c = 0;
            inner = a;
            limit = c;
            position = 0;
        }

        private bool StepBack() {
            position--;
            if (position < 0) position = 0;
            return true;
        }

        private bool StepForward() {
            // position counts rows already consumed; at the limit the inner cursor is not touched.
            if (position >= limit) return false;
            position++;
            return true;
        }

        private bool MoveToRow(int a) {
            // Example: SkipTo(3) with limit 5 sets position to 4, meaning four rows consumed. A
            // negative target leaves position at 0. A target at or past the limit fails without
            // moving the inner cursor.
            if (a < 0) a = -1;
            if (a >= limit) return false;
            position = a + 1;
            return true;
        }

        public bool MovePrevious() {
            return inner.MovePrevious() && StepBack();
        }
        
        public bool MoveNext() {
            return StepForward() && inner.MoveNext();
        }
        
        public bool SkipTo(int a) {
            return MoveToRow(a) && inner.SkipTo(a);
        }

        public void Reset() {
            inner.Reset();
            position = 0;
        }

        public ColumnDefinition[] GetColumns() {
            return inner.GetColumns();
        }

        public object GetValue(int a) {
            return inner.GetValue(a);
        }

        public object GetValueAt(int a, int c) {
            return inner.GetValueAt(a, c);
        }

        public int GetColumnCount() {
            return inner.GetColumnCount();
        }

        public int GetRowCount() {
            return inner.GetRowCount();
        }

        public void SetContext(CreateProvider a) {
            inner.SetContext(a);
        }

        private CacheReader inner = null;
        private int limit = 0;
        private int position = 0;
    }
}
