/*
 * Subclass of LNV whose only constructor forwards a column index and name unchanged.
 */
using rdo2w8s;

namespace rjo150K {
    internal class LNd: LNV {
        public LNd(int columnIndex, string columnName) : base(columnIndex, columnName) { }
    }
}
