using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine {
  // Represents a parameter to a command (SQL statement passed to the data
  // source for execution).
  internal abstract class ParameterBase : DbParameter {
    /// <summary>
    /// Starts unset here; ResetDbType sets it to DbType.Object.
    /// </summary>
    internal DbType dbType;
    internal object value;
    internal bool isInitialized;

    /// <summary>
    /// Derived types set isInitialized when they take their first value.
    /// </summary>
    public ParameterBase() {
      isInitialized = false;
    }

    // Resets only the type; the value, name, source column, nullability,
    // source version and direction are kept.
    public override void ResetDbType() {
      dbType = DbType.Object;
    }
  }
}
