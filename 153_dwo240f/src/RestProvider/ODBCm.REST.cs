/*
 * Defines a small mutable holder that pairs two integer values.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.Common;
using System.ComponentModel.Design;
namespace RestProvider {
  /// <summary>
  /// Both fields start at zero until assigned.
  /// </summary>
  sealed class IntPair  {
    public int First;
    public int Second;
}
}
