namespace fi240Q {
    internal sealed class ChG {
        private heI batch;
        private int rowIndex;

        /// <summary> Constructor for the ArrowRow </summary>
        /// <param name="batch"></param>
        public ChG(heI batch) {
            // The row index starts at -1, so n must be called before the first D.
            this.batch = batch;
            this.rowIndex = -1;
        }

        /// <summary> Set the next data row </summary>
        public void n() {
            this.rowIndex++;
        }

        /// <summary> Check if it is the last row </summary>
        /// <returns></returns>
        public bool B() {
            // The index is compared against the batch's row count minus one, as a long.
            bool isLast = this.rowIndex >= this.batch.D() - 1L;
            return isLast;
        }

        /// <summary> Get the value in the data row by column index </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public object D(int column) {
            object value = this.batch.m(column).GN(this.rowIndex);
            return value;
        }
    }
}
