/*
 * Carries a KsE array in a KsJ tagged KsY.f and stores the array reference as given.
 */
using ruo240C.Common;

using ruo240r;
using EvdeFen.ODBCm.SQL;
using EvdeFen.Sql.Impl;

namespace ruo240C {
    /// <summary>
    /// Represents a request notification.
    /// </summary>
    internal sealed class KzN : KsJ {
        public readonly KsE[] E;
        public KzN(KsE[] tvpArray) : base(KsY.f) {
            E = tvpArray;
        }
    }
}
