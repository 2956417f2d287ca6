/*
 * Base for how one output column is obtained: the index of the fetched column it reads, the data
 * type used for conversion, and an optional path into that value.
 */
namespace fensato {
    internal abstract class ColumnEntry {
        protected internal readonly int sourceIndex;
        private readonly int dataType;
        protected internal object[] values = new object[0];
        /// <summary>
        /// Empty by default, meaning the fetched value is used as it is; PathColumnEntry replaces
        /// it with a one-step path.
        /// </summary>
        protected internal object[] path = new object[0];
        protected internal ColumnEntry(int sourceIndex, int dataType) {
            this.sourceIndex = sourceIndex;
            this.dataType = dataType;
        }
        public int GetSourceIndex() {
            return sourceIndex;
        }
        public object[] GetPath() {
            return path;
        }
        public int GetDataType() {
            return dataType;
        }
    }
}
