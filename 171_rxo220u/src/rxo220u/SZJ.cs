/*
 * Wraps another Skk cursor and walks only the starting row of its range. The inner cursor is moved
 * to every position this cursor takes, so values read through it come from the same cell. When
 * includeValues is false, value reads return null. Edits and structural changes throw
 * ExcelException, except BQ, which is forwarded. n and m convert between a zero-based index and a
 * name, either letters through SkM or "R" followed by the index plus one.
 */
using System;

namespace rxo220u {

    internal class SZJ : Skk {

        private Skk inner;
        private bool includeValues;
        private bool useLetters;

        public SZJ(Skk source, bool includeValues, bool useLetters) {
            this.inner = source;
            this.includeValues = includeValues;
            this.useLetters = useLetters;
            // The bounds come from inner.y via U, and q is then set to k, so the last row equals
            // the start row and the range covers a single row.
            y = inner.y.U();
            y.q = y.k;
        }

        /// <summary>
        /// The base class moves this cursor's own position first. The new row and column are then
        /// pushed to inner so its reads follow. The returned flag comes only from base.to.
        /// </summary>
        public override bool to() {
            bool moved = base.to();
            inner.BB(tv());
            inner.Bc(tr());
            bool result = moved;
            return result;
        }

        public override string BF(string dataType) {
            string value = null;
            // With includeValues off, every cell reads as null, so a caller sees positions but no
            // values.
            if (this.includeValues) {
                value = inner.BF(dataType);
            }

            string result = value;
            return result;
        }

        public override string tu() {
            string value = null;
            if (this.includeValues) {
                value = inner.tu();
            }

            string result = value;
            return result;
        }

        public override void BB(int row) {
            base.BB(row);
            inner.BB(row);
        }

        public override void Bc(int column) {
            base.Bc(column);
            inner.Bc(column);
        }

        /// <summary>
        /// tk is forwarded whatever includeValues is.
        /// </summary>
        public override string tk() {
            string value = inner.tk();
            return value;
        }

        public override void Bt(string value) {
            throw Skh.Y("ExcelException", "The \"{0}\" method is not supported.", new object[] { "HeaderRange.setCellValue" });
        }

        public override void BP(string value) {
            throw Skh.Y("ExcelException", "The \"{0}\" method is not supported.", new object[] { "HeaderRange.setCellType" });
        }

        /// <summary>
        /// Only inner receives BQ. Base.BQ is not called, so UpdateBounds never widens this
        /// cursor's single-row bounds.
        /// </summary>
        public override void BQ(string value) {
            inner.BQ(value);
        }

        public override void eQ(int start, int count) {
            throw Skh.Y("ExcelException", "The \"{0}\" method is not supported.", new object[] { "HeaderRange.insertRows" });
        }

        public override void eg(int start, int count) {
            throw Skh.Y("ExcelException", "The \"{0}\" method is not supported.", new object[] { "HeaderRange.insertColumns" });
        }

        public override void eX(int start, int count) {
            throw Skh.Y("ExcelException", "The \"{0}\" method is not supported.", new object[] { "HeaderRange.deleteRows" });
        }

        public override void eZ(int start, int count) {
            throw Skh.Y("ExcelException", "The \"{0}\" method is not supported.", new object[] { "HeaderRange.deleteColumns" });
        }

        /// <summary>
        /// This cursor always reports false, whatever the inner cursor would say.
        /// </summary>
        public override bool tM() {
            bool result = false;
            return result;
        }

        public string n(int index) {
            if (this.useLetters) {
                return SkM.A(index);
            }

            // In row mode, index 0 gives "R1" and index 9 gives "R10".
            return "R" + (index + 1);
        }

        /// <summary>
        /// Reverses n. Every rejection throws the same ExcelException naming the input.
        /// </summary>
        public int m(string name) {
            if (pO.YF(name)) {
                throw Skh.Y("ExcelException", "Sheet is invalid: {0}", new object[] { name });
            }

            string text = pO.WD(name);
            int result;
            if (this.useLetters) {
                // In letter mode, each character of the text must pass pO.Wp before SkM.G turns
                // the whole text into an index.
                for (int index = 0; index < text.Length; index++) {
                    if (!pO.Wp(text[index])) {
                        throw Skh.Y("ExcelException", "Sheet is invalid: {0}", new object[] { name });
                    }
                }
                result = SkM.G(text);
            } else {
                if (!text.StartsWith("R")) {
                    throw Skh.Y("ExcelException", "Sheet is invalid: {0}", new object[] { name });
                }
                text = cuZ.l(text, 1);
                int number = pO.Qw(text, -1);
                // A -1 from pO.Qw is refused. Otherwise one is subtracted to undo the plus one in
                // n: "R10" yields 9.
                if (number == -1) {
                    throw Skh.Y("ExcelException", "Sheet is invalid: {0}", new object[] { name });
                }
                result = number - 1;
            }
            return result;
        }

    }

}
