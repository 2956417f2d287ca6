/*
 * Wraps an int and a vaG<Kqz> in a KsJ tagged KsY.dml; both fields are readonly and set once in
 * the constructor.
 */
using ruo240C.Cli;

using ruo240r;
using EvdeFen.Sql.Impl;
using EvdeFen.ODBCm.SQL;

namespace ruo240C {
    /// <summary>
    /// Message representing an Enhanced Routing notification.
    /// </summary>
    internal sealed class KzH : KsJ {
        public readonly int N;
        public readonly vaG<Kqz> f;

        public KzH(int newEnvchangeType, vaG<Kqz> ActualStringArray) : base(KsY.dml) {
            N = newEnvchangeType;
            f = ActualStringArray;
        }
    }
}
