using ruo240C.Common;
using ruo240r;
using EvdeFen.ODBCm.SQL;
using EvdeFen.Sql.Impl;

namespace ruo240C {
    /// <summary>
    /// Represents a TDS message carrying SERVERVERSION result sent from server to client.
    /// </summary>
    internal class Kzl : KsJ {
        public readonly KsE[] P;
        public readonly int f;

        public Kzl (KsE[] ColumnValuesIn) : base(KsY.I) {
            P = ColumnValuesIn;
            // Throws if the array is null; f is fixed when the object is built.
            f = P.Length;
        }
    }
}
