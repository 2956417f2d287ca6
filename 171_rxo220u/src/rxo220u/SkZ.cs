/*
 * Wraps another Skk cursor, with bounds starting one row after the source's. If that leaves no
 * rows, q is raised to k and the cursor is flagged as a new row. tM reports the flag until a write
 * through Bt, BP, BQ or Bg clears it. Every position change is mirrored to the inner cursor. Reads
 * and the eQ, eg, eX and eZ calls go straight to inner.
 */
namespace rxo220u {
    internal class SkZ : Skk {

        private Skk inner;
        private bool isNewRow;

        public SkZ(Skk source) {
            this.inner = source;
            // With a source starting at row 1 and ending at row 1, k becomes 2, which is above q.
            // The range is then widened to row 2 and isNewRow is set.
            y = inner.y.U();
            y.k++;
            if (y.q < y.k) {
                this.isNewRow = true;
                y.q = y.k;
            } else {
                this.isNewRow = false;
            }
            // These calls go through the overrides below, so the inner cursor is placed on the
            // start corner too.
            this.Bc(y.s);
            this.BB(y.k);
        }

        /// <summary>
        /// The column is pushed before the row, unlike SZJ. Both orders leave inner on the same
        /// cell.
        /// </summary>
        public override bool to() {
            bool moved = base.to();
            inner.Bc(tr());
            inner.BB(tv());
            bool result = moved;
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

        public override string BF(string dataType) {
            string value = inner.BF(dataType);
            return value;
        }

        public override string tu() {
            string value = inner.tu();
            return value;
        }

        public override string tk() {
            string value = inner.tk();
            return value;
        }

        /// <summary>
        /// base.Bt can widen this cursor's bounds through UpdateBounds before the value reaches
        /// inner.
        /// </summary>
        public override void Bt(string value) {
            base.Bt(value);
            inner.Bt(value);
            this.isNewRow = false;
        }

        public override void BP(string value) {
            base.BP(value);
            inner.BP(value);
            this.isNewRow = false;
        }

        public override void BQ(string value) {
            base.BQ(value);
            inner.BQ(value);
            this.isNewRow = false;
        }

        public override void Bg(string value) {
            base.Bg(value);
            inner.Bg(value);
            this.isNewRow = false;
        }

        /// <summary>
        /// Structural changes bypass base, so this cursor's own bounds are left as they are.
        /// </summary>
        public override void eQ(int start, int count) {
            inner.eQ(start, count);
        }

        public override void eg(int start, int count) {
            inner.eg(start, count);
        }

        public override void eX(int start, int count) {
            inner.eX(start, count);
        }

        public override void eZ(int start, int count) {
            inner.eZ(start, count);
        }

        public override bool tM() {
            bool result = this.isNewRow;
            return result;
        }

    }

}
