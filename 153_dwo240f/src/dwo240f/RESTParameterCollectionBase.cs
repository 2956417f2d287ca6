/*
 * Adds only a protected constructor between DbParameterCollection and the REST parameter
 * collection.
 */
using System.Data.Common;

namespace dwo240f {
  /// <summary>
  /// RESTParameterCollection
  /// </summary>
  public abstract class RESTParameterCollectionBase: DbParameterCollection
  {
    protected RESTParameterCollectionBase() {}
  }
}
