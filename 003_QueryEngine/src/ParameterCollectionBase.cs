using System.Data.Common;

namespace QueryEngine {
  // Represents a collection of parameters relevant to a command.
  internal abstract class ParameterCollectionBase : DbParameterCollection {
    /// <summary>
    /// Only derived provider types can create a collection.
    /// </summary>
    protected ParameterCollectionBase() {}
  }
}
