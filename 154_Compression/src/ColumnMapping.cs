/*
 * Pairs a source and target column with an integer flag set; HasFlag is true when any bit of the
 * given mask is set.
 */
namespace Compression {
    internal sealed class ColumnMapping {
        public ColumnInfo Source;
        public ColumnInfo Target;
        public int Flags;

        public ColumnMapping(ColumnInfo source, ColumnInfo target, int flags) {
            this.Source = source;
            this.Target = target;
            this.Flags = flags;
        }

        public bool HasFlag(int flag) {
            bool result = (Flags & flag) > 0;
            return result;
        }
    }
}
