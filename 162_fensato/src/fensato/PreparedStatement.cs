/*
 * Pairs a statement id with its bound-column descriptors; ExecuteRequest writes the id and uses
 * the columns to encode each value.
 */
using fensato;

namespace fensato {
    internal sealed class PreparedStatement {
        public readonly EIQ[] Columns;
        public readonly byte[] Id;
        public PreparedStatement(EIQ[] columns, byte[] id) {
            Columns = columns;
            Id = id;
        }
    }
}
