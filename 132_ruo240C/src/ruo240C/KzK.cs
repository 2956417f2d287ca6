/*
 * Declares an empty internal type KzK with no members.
 */
using EvdeFen.ODBCm.SQL.Logging;

namespace ruo240C {
    internal class KzK {
    }
}
