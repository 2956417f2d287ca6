using ruo240C.Common;

using ruo240r;
using EvdeFen.Sql.Impl;
using EvdeFen.ODBCm.SQL.Config;

namespace ruo240C {
    /// <summary>
    /// a hdr local type descriptor, which relates metadata about a data type.
    /// createParameter() returns instances of this class.
    /// </summary>
    internal class KzG {
        // datatype identifiers
        public int s;

        // local type name
        public string l;

        // packet len in bytes
        public byte f;

        // Precision of generated param value ( for numeric types )
        public byte E;

        /// <summary>
        /// Scale of generated param value, for numeric types.
        /// </summary>
        public byte C;

        /// <summary>
        /// Wire type descriptor paired with this local type.
        /// </summary>
        public Kzm S;

        /// <summary>
        /// Arguments are stored unchecked; values wider than a byte can't be passed.
        /// </summary>
        public KzG (int jdbctype, string typeName, byte pLen, byte precision, byte scale, Kzm tdsType) {
            s = jdbctype;
            this.l = typeName;
            f = pLen;
            E = precision;
            this.C = scale;
            S = tdsType;
        }
    }
}
