/*
 * Wraps an SQL command as a forward-only reader over the FRd base. MR advances through aj, MX
 * converts one column value, and MF loads column metadata from the FRX source using W(). MX
 * indexes the cached columns array, so MF must run first; until then the array is empty. Several
 * members return fixed values: Ma and na return false, MU returns -1 and nh returns 0, while ME
 * and Kg do nothing.
 */
using rcp220p;

namespace rcp220p {
    internal sealed class FNT : FRd, Rg, ba {
        private readonly bT converter;
        private WaS[] columns;
        private readonly FRX columnSource;
        /// <summary>
        /// The short constructor builds a default FjO column source from connection.L() and uses
        /// bT.w as the value converter.
        /// </summary>
        public FNT(FhL connection, string sql, bool k) : this(connection, sql, new FjO(null, null, connection.L(), new eQ(null)), bT.w, k) {
        }
        public FNT(FhL connection, string sql, FRX source, bT valueConverter, bool k) : base(connection, sql, null, true, k) {
            converter = valueConverter;
            columns = new WaS[0];
            columnSource = source;
        }
        public bool Ma() {
            bool a = false;
            return a;
        }
        public bool MR() {
            bool a = this.aj();
            return a;
        }
        public bool MM(int a) {
            // An index of -1 is routed to N(); every other index goes to e.
            if (-1 == a) {
                return this.N();
            }
            return e(a);
        }
        public WaS[] MF() {
            // Metadata is loaded on first use; a null or empty array triggers a new load, so a
            // result with zero columns is queried again on each call.
            if (columns == null || 0 == columns.Length) {
                columns = columnSource.hn(W());
            }
            return columns;
        }
        public object MX(int a) {
            int type = columns[a].u();
            object value = lO(a, type);
            return value;
        }
        public object lO(int a, int b) {
            object value = this.hX(a);
            // Values that FRU.A flags are wrapped together with their W() entry through FRU
            // instead of going through the converter.
            if (FRU.A(value)) {
                object[] fields = new object[1];
                fields[0] = W()[a];
                return FRU.c(FRU.s(fields, value), false, H.L().M);
            }
            return FRN.Q(converter, value, W()[a].P(), b);
        }
        public int MO() {
            int a = columns != null ? columns.Length : 0;
            return a;
        }
        public int MU() {
            int a = -1;
            return a;
        }
        public void ME(by a) {
        }
        public bool Kn(int a) {
            bool b = e(a);
            return b;
        }
        public int nB() {
            int a = x();
            return a;
        }
        public void Kg(int a) {
        }
        public int nh() {
            int a = 0;
            return a;
        }
        public bool na() {
            bool a = false;
            return a;
        }
        public bool nR() {
            bool a = o();
            return a;
        }
        public bool nC() {
            bool a = this.X;
            return a;
        }
    }
}
