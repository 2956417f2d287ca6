/*
 * Sealed connection type that passes its connection string and token straight to its base
 * constructor.
 */
using EvdeFen.Raldebex;

namespace dcp220h {
    internal sealed class FiremConnection : Xqa {
        public FiremConnection(string connectionString, string token) : base(connectionString, token) {}
    }
}
