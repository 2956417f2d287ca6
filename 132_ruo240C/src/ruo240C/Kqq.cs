/*
 * Declares an empty internal type Kqq with no members.
 */
using EvdeFen.ODBCm.SQL;
using EvdeFen.ODBCm.SQL.Logging;
using ruo240r;

namespace ruo240C {
    internal class Kqq{
      }
}
