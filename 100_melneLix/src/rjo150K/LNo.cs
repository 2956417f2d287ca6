/*
 * Subclass of LNV with three constructors, each forwarding directly to a base constructor.
 */
using rdo2w8s;

namespace rjo150K {
    internal class LNo: LNV {
        /// <summary>
        /// Parameterless form passes 0 to the base's single-int constructor.
        /// </summary>
        public LNo(): base(0) { }
        public LNo(int columnIndex, string columnName) : base(columnIndex, columnName) { }
        public LNo(string columnName) : base(columnName) { }
    }
}
