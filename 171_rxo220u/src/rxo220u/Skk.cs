/*
 * Base for cursors that walk the cell range in y row by row, left to right. The position starts at
 * -1, -1 until the first to call, and BB and Bc set it directly. Each of the four write hooks
 * raises y.q and y.m to cover the current cell, so writing beyond the range grows it. Subclasses
 * supply reads and structural changes.
 */
namespace rxo220u {
    internal abstract class Skk : Sku {

        public Skc y = new Skc();
        private int currentRow = -1;
        private int currentColumn = -1;

        public abstract string BF(string dataType);
        public abstract string tu();
        public abstract string tk();

        public abstract void eQ(int start, int count);
        public abstract void eg(int start, int count);
        public abstract void eX(int start, int count);
        public abstract void eZ(int start, int count);
        public abstract bool tM();

        public virtual bool to() {
            // On the first call (both positions at -1) the cursor starts at the top-left corner,
            // so the first cell seen is that corner.
            if (currentRow == -1 && this.currentColumn == -1) {
                currentRow = y.k;
                this.currentColumn = y.s;
                return y.b(currentRow, this.currentColumn);
            }
            // After the last column y.m the walk wraps to y.s on the next row. With s 1 and m 3,
            // row 5 column 3 is followed by row 6 column 1. Whether that cell counts is left to
            // y.b.
            if (this.currentColumn >= y.m) {
                this.currentColumn = y.s;
                currentRow++;
            } else {
                this.currentColumn++;
            }
            bool inRange = y.b(currentRow, this.currentColumn);
            return inRange;
        }

        public virtual int tv() {
            int row = currentRow;
            return row;
        }

        public virtual int tr() {
            int column = this.currentColumn;
            return column;
        }

        public virtual void BB(int row) {
            currentRow = row;
        }

        public virtual void Bc(int column) {
            this.currentColumn = column;
        }

        public virtual void Bt(string value) {
            UpdateBounds();
        }

        public virtual void BP(string value) {
            UpdateBounds();
        }

        public virtual void BQ(string value) {
            UpdateBounds();
        }

        public virtual void Bg(string value) {
            UpdateBounds();
        }

        /// <summary>
        /// Bounds only grow here, and k and s are never touched, so a write above or left of the
        /// start leaves the range unchanged.
        /// </summary>
        private void UpdateBounds() {
            if (y.q < currentRow) {
                y.q = currentRow;
            }
            if (y.m < this.currentColumn) {
                y.m = this.currentColumn;
            }
        }

    }

}
